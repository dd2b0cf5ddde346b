/*
 * Reads and writes per-machine settings stored as appSettings key/value strings in a mapped
 * .config file, and exposes them as typed properties for a property grid. The constructor loads
 * the file. Load seeds defaults into an empty file or rewrites a relative global settings path to
 * an absolute one. Setters change only the in-memory configuration through SetValue; nothing
 * reaches disk until Save, and Cancel discards unsaved edits by reloading. LicenseMode is computed
 * on every read and may itself save an updated key.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SOLROTIA.FrameWork.Common;
using TalteVan.Configuration.PropertyGridTypeEditors;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TalteVan.Configuration
{
	public class LocalSettings
	{
		private System.Configuration.Configuration _config;
		#region SettingNames

		/// <summary>
		/// Same codes that DropDownSelectionList offers; the Language setter ignores anything else.
		/// </summary>
		private readonly string[] _allowedLanguages = new string[] { "de", "en", "pl" };

		private const string CLocalSettingIsAdmin = "isAdmin";
		private const string CLocalSettingIsDebugMode = "isDebugMode";
		private const string CLocalSettingLicenseKey = "LicenseKey";
		private const string CLocalSettingLanguage = "Language";
		private const string CLocalSettingGlobalSettingsPath = "GlobalSettingsPath";
		#endregion
		
		public LocalSettings(string settingsConfig) 
		{
			_config = null;
			Load(settingsConfig);
			
		}


		#region Settings

        [MultiLanguageCategory("LocalSettings"), MultiLanguageDescription("LocalSetting_LicenseKey_Desc"), MultiLanguageDisplayName("LocalSetting_LicenseKey"), System.ComponentModel.ReadOnly(true)]
		public string LicenseKey
		{
			get
			{
				return GetValue(CLocalSettingLicenseKey, "");
			}
			set
			{
				SetValue(CLocalSettingLicenseKey, value);
			}
		}
        
		[MultiLanguageCategory("LocalSettings"), MultiLanguageDescription("LocalSetting_Language_Desc"), MultiLanguageDisplayName("LocalSetting_Language"), System.ComponentModel.ReadOnly(false), System.ComponentModel.DefaultValue("de"), System.ComponentModel.TypeConverter(typeof(DropDownSelectionList))]
		public string Language
		{
			
			get
			{
				return GetValue(CLocalSettingLanguage, "de");
			}
			set
			{
				// A value outside the list, e.g. "fr", is silently dropped and the stored language
				// stays as it was. An accepted value also switches the calling thread's UI culture
				// at once.
				if(_allowedLanguages.Contains(value))
				{
					SetValue(CLocalSettingLanguage, value);
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(value);
				}
			}
		}
		

        [MultiLanguageCategory("LocalSettings"), MultiLanguageDescription("LocalSetting_GlobalSettingsPath_Desc"), MultiLanguageDisplayName("LocalSetting_GlobalSettingsPath"), System.ComponentModel.ReadOnly(false), System.ComponentModel.Editor(typeof(PropertyGridTypeEditors.FileSelectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string GlobalSettingsPath
		{
			get
			{
				return GetValue(CLocalSettingGlobalSettingsPath, System.IO.Path.Combine(AppConfig.ProgramDataPath, "TalteVan.global.config"));
			}
			set
			{
				// Only an existing file is stored; a missing path or null leaves the current
				// value.
				if(File.Exists(value))
					SetValue(CLocalSettingGlobalSettingsPath, value);
			}
		}

		
		#endregion
		[System.ComponentModel.Browsable(false)]
		public string ApplicationIdTest
		{
			get
			{
				return ApplicationIdFull + " (Testversion)";
			}
		}
		[System.ComponentModel.Browsable(false)]
		public string ApplicationIdFull
		{
			get
			{
                
				return "SOLROTIA MacroSheet 2.0";
			}
		}
		[System.ComponentModel.Browsable(false)]
		public LicenseModeEnum LicenseMode
		{
			
			get
			{
				// The stored key is checked first against the full application id, then against
				// the test id, and the first one that accepts it decides the mode. If the check
				// reports an updated serial, that serial replaces LicenseKey and is saved
				// immediately, so reading this property can write the file.
				License lic = new License(ApplicationIdFull, License.GetKey1ForComputer(true), LicenseKey);
				if(lic.CheckLicenseKey())
				{
					if(lic.SnUpdated)
					{
						LicenseKey = lic.Sn;
						Save();
					}
					return LicenseModeEnum.Full;
				}
				else
				{
					lic.ApplicationId = ApplicationIdTest;
					if(lic.CheckLicenseKey())
					{
						if(lic.SnUpdated)
						{
							LicenseKey = lic.Sn;
							Save();
						}

						return LicenseModeEnum.Test;
					}
					else
					{
						return LicenseModeEnum.Unregistered;
					}
				}
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool IsAdmin
		{
			get
			{
                // Stored as the strings "True" or "False" and compared ignoring case; a missing
                // key counts as true.
                return GetValue(CLocalSettingIsAdmin, "True").Equals("True", StringComparison.OrdinalIgnoreCase);
			}
			set
			{
                SetValue(CLocalSettingIsAdmin, Conversions.ToString(Interaction.IIf(value, "True", "False")));
			}
		}
		[System.ComponentModel.Browsable(false)]
		public bool IsDebugMode
		{
			get
			{
                return GetValue(CLocalSettingIsDebugMode, "True").Equals("True", StringComparison.OrdinalIgnoreCase);
			}
			set
			{
                SetValue(CLocalSettingIsDebugMode, Conversions.ToString(Interaction.IIf(value, "True", "False")));
			}
		}

		private string GetValue(string key, string @default = "")
		{
			if (_config != null)
			{
				var settings = _config.AppSettings.Settings;
				if (settings.AllKeys.Contains(key, StringComparer.InvariantCultureIgnoreCase))
				{
					return settings[key].Value;
				}
				settings = null;
			}

			return @default;
		}
		/// <summary>
		/// Updates an existing key or adds a new one, in memory only, so Save must follow to
		/// persist it. Does nothing when no configuration is loaded.
		/// </summary>
		private void SetValue(string key, string value)
		{
			if (_config != null)
			{
				var settings = _config.AppSettings.Settings;
				if (settings.AllKeys.Contains(key, StringComparer.InvariantCultureIgnoreCase))
				{
					settings[key].Value = value;
				}
				else
				{
					settings.Add(key, value);
				}
				settings = null;
			}
		}

		/// <summary>
		/// Discards unsaved changes by reopening the same file.
		/// </summary>
		public void Cancel()
		{
			string path = _config.FilePath;
		    Load(path);
		}
		private void Load(string settingsConfig)
		{
            try
			{
                // Path.Combine returns settingsConfig unchanged when it is rooted. An absolute
                // path, such as the program data file AppConfig passes, is therefore opened
                // directly, and only a relative name is resolved against the application base
                // directory.
                var fileMap = new ExeConfigurationFileMap {ExeConfigFilename = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, settingsConfig)};
			    _config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
				var settings = _config.AppSettings.Settings;
				// An empty appSettings section means a new file: all five keys are written with
				// their defaults and saved, and the file is opened to all authenticated users.
				if (settings.Count == 0)
				{
					settings.Add(CLocalSettingIsAdmin, "True");
					settings.Add(CLocalSettingIsDebugMode, "True");
					settings.Add(CLocalSettingLicenseKey, "");
					settings.Add(CLocalSettingLanguage, "de");
					settings.Add(CLocalSettingGlobalSettingsPath, System.IO.Path.Combine(AppConfig.ProgramDataPath, "TalteVan.global.config"));
					_config.Save();
					AppConfig.SetFileAccess(settingsConfig);
                    
				}
				else
				{
					// fix path if not global config is on a different location to programdata 
					if (GlobalSettingsPath.StartsWith(@"\"))
					{
						// A path starting with a backslash is relative. For "\x.config",
						// ProgramDataPath + "\x.config" is preferred if that file exists.
						// Otherwise the file of that name in the application directory is copied
						// into program data under the default global name and referenced from
						// there. In both cases the rewritten absolute path is saved at once.
						if (File.Exists(AppConfig.ProgramDataPath + GlobalSettingsPath))
						{
							GlobalSettingsPath = AppConfig.ProgramDataPath + GlobalSettingsPath;
							Save();
						}
						else if (File.Exists(My.MyProject.Application.Info.DirectoryPath + GlobalSettingsPath))
						{
							var dest = Path.Combine(AppConfig.ProgramDataPath, "TalteVan.global.config");
							File.Copy(My.MyProject.Application.Info.DirectoryPath + GlobalSettingsPath, dest, true);
							AppConfig.SetFileAccess(dest);
							GlobalSettingsPath = dest;
					        Save();
				        }
					}

				}
				settings = null;

				
			}
			catch (Exception ex)
			{
				
			}
		}

        /// <summary>
        /// ConfigurationSaveMode.Full writes every setting, not only the modified ones; nothing is
        /// written until a configuration has been loaded.
        /// </summary>
        public void Save()
        {
            if (_config != null)
            {
                _config.Save(ConfigurationSaveMode.Full);
            }
        }

		/// <summary>
		/// Result of LicenseMode, from no accepted key up to a key accepted for the full id.
		/// </summary>
		public enum LicenseModeEnum
		{
			Unregistered,
			Test,
			Full
		}
	}
}
