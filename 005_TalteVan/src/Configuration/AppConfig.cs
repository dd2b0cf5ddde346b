/*
 * Builds the application's two settings objects from config files kept in a machine-wide program
 * data folder. The constructor seeds a missing local config from the application directory, then
 * loads it into LocalSettings. It takes the global config path from those local settings and
 * passes it to GlobalSettings. The static helpers widen file and directory permissions so every
 * signed-in user can write the shared files.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
namespace TalteVan.Configuration
{
	public class AppConfig
	{
		#region Private Fields
		
		private LocalSettings _LocalSettings;
		private GlobalSettings _GlobalSettings;
		#endregion
		
		public LocalSettings LocalSettings
		{
			get
			{
				return _LocalSettings;
			}
			set
			{
				this._LocalSettings = value;
			}
		}

		public GlobalSettings GlobalSettings
		{
			get
			{
				return _GlobalSettings;
			}
			set
			{
				this._GlobalSettings = value;
			}
		}

		#region Construction & Destruction
		public AppConfig()
		{
			var localSettingsPath = Path.Combine(ProgramDataPath, "TalteVan.local.config");
			if (!File.Exists(localSettingsPath))
			{
				// When program data holds no local config yet, the .dll.config file from the
				// application directory is copied there as a seed and opened to all authenticated
				// users; if that file is also absent, LocalSettings is still constructed on the
				// missing path.
				var localSettingsVSTOPath = Path.Combine(My.MyProject.Application.Info.DirectoryPath, "TalteVanAddin.dll.config");
				if (File.Exists(localSettingsVSTOPath))
				{
					File.Copy(localSettingsVSTOPath, localSettingsPath, true);
					SetFileAccess(localSettingsPath);
				}
			}
			this.LocalSettings = new LocalSettings(localSettingsPath);
			var globalSettingsPath = Path.Combine(ProgramDataPath, "TalteVan.global.config");
			// A custom global path is used only when it is non-empty and differs, ignoring case,
			// from the default in program data; such a path must exist, otherwise an error box is
			// shown and Application.Exit is requested.
			if (! string.IsNullOrEmpty(this.LocalSettings.GlobalSettingsPath) && !this.LocalSettings.GlobalSettingsPath.Equals(globalSettingsPath, StringComparison.OrdinalIgnoreCase))
			{
				if (!File.Exists(this.LocalSettings.GlobalSettingsPath))
				{
					MessageBox.Show(My.Resources.Languages.Language.Error_GlobalConfigNotFound + Environment.NewLine + Environment.NewLine + this.LocalSettings.GlobalSettingsPath, My.Resources.Languages.Language.Error_GlobalConfigNotFound_Header, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					Application.Exit();
				}
				globalSettingsPath = this.LocalSettings.GlobalSettingsPath;
			}
			// GlobalSettings can only be built after LocalSettings, because its path is read from
			// the local file.
			this.GlobalSettings = new GlobalSettings(globalSettingsPath);
		}
		
		#endregion
		/// <summary>
		/// Adds an Allow rule granting FullControl to the Authenticated Users well-known SID to the
		/// file's existing ACL and writes it back, so any signed-in user can change the file, not
		/// only the user who created it.
		/// </summary>
		internal static void SetFileAccess(string @file)
		{
			var fileInfo = new FileInfo(@file);
			var fileSecurity = fileInfo.GetAccessControl();
			var securityIdentifier = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, null);
			fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(securityIdentifier, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
			fileInfo.SetAccessControl(fileSecurity);
		}
	
		/// <summary>
		/// Same rule as SetFileAccess, applied to a directory's ACL.
		/// </summary>
		internal static void SetDirectoryAccess(string directory)
		{
			var directoryInfo = new DirectoryInfo(directory);
			var fileSecurity = directoryInfo.GetAccessControl();
			var securityIdentifier = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, null);
			fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(securityIdentifier, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
			directoryInfo.SetAccessControl(fileSecurity);
		}
		
		/// <summary>
		/// Common application data folder plus two fixed subfolders; both config files live here by
		/// default and are shared by all users.
		/// </summary>
		internal static string ProgramDataPath
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SOLROTIA Software", "MacroSheet");
			}
		}
	}
}
