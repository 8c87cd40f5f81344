using Se.AlteTec.IO;
using Se.AlteTec.DirectoryServices;

namespace Se.AlteTec.Installation {
	#region Install Event

	/// <summary>
	/// event handler for InstallationStepEventArgs
	/// </summary>
	public delegate void InstallationStepEventHandler(InstallationBaseClass source, InstallationStepEventArgs e);

	/// <summary>
	/// steps to define where and when an arbitrary event handler is called during installationprocess
	/// </summary>
	public enum InstallationProcedureSteps {
		/// <summary>
		/// Called after constructor when installation part is instantiated
		/// </summary>
		Initialize,
		/// <summary>
		/// Called at the beginning of execution of InstallScript
		/// </summary>
		BeforeInstallation,
		/// <summary>
		/// Called before a new or attached database has been created or connected to
		/// </summary>
		BeforeDBCreation,
		/// <summary>
		/// Called after a new or attached database has been created or connected to
		/// </summary>
		AfterDBCreation,
		/// <summary>
		/// Called before files are set to be copied in this installation part
		/// </summary>
		BeforeFileCopy,
		/// <summary>
		/// Called after files are copied in this installation part
		/// </summary>
		AfterFileCopy,
		/// <summary>
		/// Called before folders are created in this installation part
		/// </summary>
		BeforeFolderCreation,
		/// <summary>
		/// Called after folders are are created in this installation part
		/// </summary>
		AfterFolderCreation,
		/// <summary>
		/// Called before virtual directories are created in this installation part
		/// </summary>
		BeforeVirtualDirectoryCreation,
		/// <summary>
		/// Called after virtual directories are created in this installation part
		/// </summary>
		AfterVirtualDirectoryCreation,
		/// <summary>
		/// Called before viewable web configuration settings are copied to webconfig in this installation part
		/// </summary>
		BeforeWebConfiguration,
		/// <summary>
		/// Called after viewable web configuration settings are copied to web.config in this installation part
		/// </summary>
		AfterWebConfiguration,
		/// <summary>
		/// Called before a license file provided by the user is validated in this installation part
		/// </summary>
		BeforeLicenseFile,
		/// <summary>
		/// Called after a license file provided by the user is validated in this installation part
		/// </summary>
		AfterLicenseFile,
		/// <summary>
		/// Called after the installation of this installation part has finished
		/// </summary>
		AfterInstallation,
		SelectedWebServer,
		PreConnectToDatabase,
		ConnectToDatabase,
		AfterConnectToDatabase,
		PostConnectToDatabase,
		AfterCopyFiles,
		PostCopyFiles,
		AfterCreateFolders,
		PostCreateFolders,
		AfterCreateVirtualDirectories,
		PostCreateVirtualDirectories,
		AfterWebConfigEdit,
		PostWebConfigEdit,
		AfterMergeLicense,
		PostMergeLicense
	}
}
#endregion
