using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using SOLROTIA.FrameWork.Common;
using TalteVan.Configuration.PropertyGridTypeEditors;

namespace TalteVan.Configuration
{
	/// <summary>
	/// The settings shared by all users of a site, kept like the local settings as the
	/// appSettings of a config file (by default TalteVan.global.config beside the local one).
	/// </summary>
	public class GlobalSettings
	{
		private System.Configuration.Configuration _config;

		private const string CGlobalSettingWorkPath = "SolrotiaMsWorkPath";
		private const string CGlobalSettingExcelExtension = "ExcelExtension";
		private const string CGlobalSettingMasterSheetFileName = "MasterSheetFileName";
		private const string CGlobalSettingFileNameProp = "FileNameProp";
		private const string CGlobalSettingFilePathProp = "FilePathProp";
		private const string CGlobalSettingEpdmSerialGenerator = "EpdmSerialGenerator";
		private const string CGlobalSettingEpdmVaultName = "EpdmVaultName";
		private const string CGlobalSettingUiidInEpdm = "UiidInEpdm";
		private const string CGlobalSettingUiidInProperties = "UiidInProperties";
		private const string CGlobalSettingOnlyInLastVersion = "OnlyInLastVersion";
		private const string CGlobalSettingIgnoreDirectorys = "IgnoreDirectorys";

		public GlobalSettings(string settingsConfig)
		{
			Load(settingsConfig);
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_MacroSheetsDirectory_Desc"), MultiLanguageDisplayName("Setting_MacroSheetsDirectory"), Editor(typeof(FolderSelectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SolrotiaMsWorkPath
		{
			get { return GetValue(CGlobalSettingWorkPath, System.IO.Path.Combine(AppConfig.ProgramDataPath, MacroSheet.MacroSheetConstants.MacroSheetsDirectoryName)); }
			set { SetValue(CGlobalSettingWorkPath, value); }
		}

		[Browsable(false)]
		public string ExcelExtension
		{
			get { return GetValue(CGlobalSettingExcelExtension, ".msf"); }
			set { SetValue(CGlobalSettingExcelExtension, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDisplayName("Setting_MasterSheetFileName")]
		public string MasterSheetFileName
		{
			get { return GetValue(CGlobalSettingMasterSheetFileName, "MasterSheet.msf"); }
			set { SetValue(CGlobalSettingMasterSheetFileName, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_SaveName_Desc"), MultiLanguageDisplayName("Setting_SaveName")]
		public string FileNameProp
		{
			get { return GetValue(CGlobalSettingFileNameProp, ""); }
			set { SetValue(CGlobalSettingFileNameProp, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_SavePath_Desc"), MultiLanguageDisplayName("Setting_SavePath")]
		public string FilePathProp
		{
			get { return GetValue(CGlobalSettingFilePathProp, ""); }
			set { SetValue(CGlobalSettingFilePathProp, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_EPDMSerialGenerator_Desc"), MultiLanguageDisplayName("Setting_EPDMSerialGenerator")]
		public string EpdmSerialGenerator
		{
			get { return GetValue(CGlobalSettingEpdmSerialGenerator, ""); }
			set { SetValue(CGlobalSettingEpdmSerialGenerator, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_EPDMVaultName_Desc"), MultiLanguageDisplayName("Setting_EPDMVaultName")]
		public string EpdmVaultName
		{
			get { return GetValue(CGlobalSettingEpdmVaultName, ""); }
			set { SetValue(CGlobalSettingEpdmVaultName, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_UIIDinEPDM_Desc"), MultiLanguageDisplayName("Setting_UIIDinEPDM")]
		public string UiidInEpdm
		{
			get { return GetValue(CGlobalSettingUiidInEpdm, "UIID"); }
			set { SetValue(CGlobalSettingUiidInEpdm, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_UIIDinProperties_Desc"), MultiLanguageDisplayName("Setting_UIIDinProperties")]
		public string UiidInProperties
		{
			get { return GetValue(CGlobalSettingUiidInProperties, "UIID"); }
			set { SetValue(CGlobalSettingUiidInProperties, value); }
		}

		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Setting_OnlyInLastVersion_Desc"), MultiLanguageDisplayName("Setting_OnlyInLastVersion"), TypeConverter(typeof(YesNoTypeConverter))]
		public bool OnlyInLastVersion
		{
			get { return GetValue(CGlobalSettingOnlyInLastVersion, "True").Equals("True", StringComparison.OrdinalIgnoreCase); }
			set { SetValue(CGlobalSettingOnlyInLastVersion, value ? "True" : "False"); }
		}

		/// <summary>One directory a line.</summary>
		[MultiLanguageCategory("GlobalSettings"), MultiLanguageDescription("Settings_IgnoreDirectorys_Desc"), MultiLanguageDisplayName("Settings_IgnoreDirectorys"), Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string IgnoreDirectorys
		{
			get { return GetValue(CGlobalSettingIgnoreDirectorys, ""); }
			set { SetValue(CGlobalSettingIgnoreDirectorys, value); }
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
			}

			return @default;
		}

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
			}
		}

		public void Cancel()
		{
			Load(_config.FilePath);
		}

		private void Load(string settingsConfig)
		{
			try
			{
				var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settingsConfig) };
				_config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
			}
			catch (Exception ex)
			{
			}
		}

		public void Save()
		{
			if (_config != null)
			{
				_config.Save(ConfigurationSaveMode.Full);
			}
		}
	}
}
