/*
 * Holds the state of one component exchange: the source component, the target name and directory,
 * the file extension, the chosen action and related identifiers, all as plain read-write
 * properties. It also keeps a private cache of snapshots keyed by ExchangeAction. SwitchState
 * stores the current target fields under the action being left and restores any earlier values for
 * the new action. Only the target directory, target name, file extension and action text are
 * snapshotted; the other properties carry across a switch unchanged.
 */
using System.Collections.Generic;
using SOLROTIA.FrameWork.SolidWorks.Enums;

namespace TalteVan.EPDM
{
    class EpdmExchangeData
    {
        /// <summary>
        /// Snapshot cache with one entry for each action that has been left at least once; each
        /// snapshot is itself an instance whose own cache stays empty.
        /// </summary>
        Dictionary<ExchangeAction, EpdmExchangeData> _save;

        private string _FileExtension;

        public string FileExtension
        {
            get { return _FileExtension; }
            set { _FileExtension = value; }
        }

        private string _Action;

        public string Action
        {
            get { return _Action; }
            set { _Action = value; }
        }

        private string _Uiid;

        public string Uiid
        {
            get { return _Uiid; }
            set { _Uiid = value; }
        }

        private string _ComponentName;

        public string ComponentName
        {
            get { return _ComponentName; }
            set { _ComponentName = value; }
        }

        private string _ComponentDirectory;

        public string ComponentDirectory
        {
            get { return _ComponentDirectory; }
            set { _ComponentDirectory = value; }
        }

        private string _ExchangeComponentName;

        public string ExchangeComponentName
        {
            get { return _ExchangeComponentName; }
            set { _ExchangeComponentName = value; }
        }

        private string _ExchangeComponentDirectory;

        public string ExchangeComponentDirectory
        {
            get { return _ExchangeComponentDirectory; }
            set { _ExchangeComponentDirectory = value; }
        }

        private ExchangeAction _ActionIndex;

        public ExchangeAction ActionIndex
        {
            get { return _ActionIndex; }
            set { _ActionIndex = value; }
        }

        private string _SelectionString;
        public string SelectionString
        {
            get { return _SelectionString; }
            set { _SelectionString = value; }
        }


        private string _Id;
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string _Parent;
        public string Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        /// <summary>
        /// Every string starts empty rather than null, so callers can test Length directly; the
        /// action index starts at NoChanges and every action is allowed.
        /// </summary>
        public EpdmExchangeData()
        {
            _save = new Dictionary<ExchangeAction, EpdmExchangeData>();
            FileExtension = "";
            Action = "keine Aktion";
            Uiid = "";
            ComponentName = "";
            ComponentDirectory = "";
            ExchangeComponentName = "";
            ExchangeComponentDirectory = "";
            ActionIndex = ExchangeAction.NoChanges;
            SelectionString = "";
            Id = "";
            Parent = "";
            ActionPossible = ActionPossible.AllActions;
        }

        private ActionPossible _ActionPossible;
        public ActionPossible ActionPossible
        {
            get { return _ActionPossible; }
            set { _ActionPossible = value; }
        }

        /// <summary>
        /// Returns true when the new action had a saved snapshot and its values were restored;
        /// false means the target fields still hold the previous action's values. Example: with
        /// ActionIndex NoChanges and name A.sldprt, SwitchState(x) saves A.sldprt under NoChanges
        /// and returns false if x was never left before; a later SwitchState(NoChanges) brings
        /// A.sldprt back.
        /// </summary>
        public bool SwitchState(ExchangeAction index)
        {
            bool @returnValue;
            EpdmExchangeData currentObject;

            // The snapshot is taken before ActionIndex changes, so it lands under the action being
            // left; an existing entry is overwritten in place.
            if (_save.ContainsKey(ActionIndex))
            {
                currentObject = _save[ActionIndex];
            }
            else
            {
                currentObject = new EpdmExchangeData();
                _save.Add(ActionIndex, currentObject);
            }

            currentObject.ExchangeComponentDirectory = ExchangeComponentDirectory;
            currentObject.ExchangeComponentName = ExchangeComponentName;
            currentObject.FileExtension = FileExtension;
            currentObject.Action = Action;

            ActionIndex = index;

            // Lookup uses the new index; on a miss nothing is restored.
            if (_save.ContainsKey(index))
            {
                EpdmExchangeData saveObject = _save[index];
                ExchangeComponentDirectory = saveObject.ExchangeComponentDirectory;
                ExchangeComponentName = saveObject.ExchangeComponentName;
                FileExtension = saveObject.FileExtension;
                Action = saveObject.Action;
                saveObject = null;
                @returnValue = true;
            }
            else
            {
                @returnValue = false;
            }

            return @returnValue;
        }
    }
}
