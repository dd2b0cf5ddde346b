// Stand-in for the vendor framework's localized property attributes
// (SOLROTIA.FrameWork.Common.MultiLanguage*): each takes a resource key and shows the text of
// that key from the "*.Language" string resources of the loaded assemblies, or the key itself.
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;

namespace SOLROTIA.FrameWork.Common
{
    internal static class MultiLanguageText
    {
        internal static string Get(string key)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".Language.resources", StringComparison.Ordinal)))
                {
                    var text = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly).GetString(key);
                    if (text != null) return text;
                }
            }
            return key;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class MultiLanguageCategoryAttribute : CategoryAttribute
    {
        public MultiLanguageCategoryAttribute(string key) : base(key) { }
        protected override string GetLocalizedString(string value) { return MultiLanguageText.Get(value); }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class MultiLanguageDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _key;
        public MultiLanguageDescriptionAttribute(string key) : base(key) { _key = key; }
        public override string Description { get { return MultiLanguageText.Get(_key); } }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class MultiLanguageDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _key;
        public MultiLanguageDisplayNameAttribute(string key) : base(key) { _key = key; }
        public override string DisplayName { get { return MultiLanguageText.Get(_key); } }
    }
}

namespace SOLROTIA.FrameWork.SolidWorks.Enums
{
    /// <summary>Restrictions on what the part exchange may do with a component; AllActions restricts nothing.</summary>
    [Flags]
    public enum ActionPossible
    {
        AllActions = 0,
        NoActions = 1,
        OnlySaveAsName = 2,
        OnlyExchange = 4,
        OnlySaveAsGenerateNumber = 8
    }
}
