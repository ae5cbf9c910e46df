/*
 * Lets installutil find this installer through RunInstaller(true) and register the service,
 * running as LocalSystem with automatic start, plus an event log source. The constructor runs
 * InitializeComponent first and then replaces its log name, description and names, so the
 * constructor values are the ones installed.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace PolarisRepService
{
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;
		private System.ServiceProcess.ServiceInstaller serviceInstaller;
		private System.Diagnostics.EventLogInstaller eventLogInstaller;
		private System.ComponentModel.Container components = null;

		public static string LogName = "Polaris (Réplication)";

		public ProjectInstaller()
		{
			InitializeComponent();

            // Replaces the "Polaris" log set in InitializeComponent with the shared LogName.
            eventLogInstaller.Log = LogName;

            serviceInstaller.Description = string.Format("Ce service assure la transmission des données de l'application {0} à travers le réseau et assure ainsi la distribution des informations en temps données à chaud.", "Polaris");
            serviceInstaller.DisplayName = string.Format("Service de réplication {0}", "Polaris");
            // Gives "Service de réplication Polaris", the same ServiceName that MyService sets for
            // itself.
            serviceInstaller.ServiceName = string.Format("Service de réplication {0}", "Polaris");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
			this.eventLogInstaller = new System.Diagnostics.EventLogInstaller();
			// 
			// serviceProcessInstaller
			// 
			this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller.Password = null;
			this.serviceProcessInstaller.Username = null;
			// 
			// serviceInstaller
			// 
			this.serviceInstaller.Description = "Ce service assure la transmission des données de l\'application à travers le rése" +
				"au et assure ainsi la distribution des informations en temps données à chaud." +
				"";
			this.serviceInstaller.DisplayName = "Service de réplication";
			this.serviceInstaller.ServiceName = "Service de réplication";
			this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			// 
			// eventLogInstaller
			// 
			this.eventLogInstaller.CategoryCount = 0;
			this.eventLogInstaller.CategoryResourceFile = null;
			this.eventLogInstaller.Log = "Polaris";
			this.eventLogInstaller.MessageResourceFile = null;
			this.eventLogInstaller.ParameterResourceFile = null;
			this.eventLogInstaller.Source = "Service";
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
				this.serviceProcessInstaller,
				this.serviceInstaller,
				this.eventLogInstaller});

		}
		
		#endregion
	}
}
