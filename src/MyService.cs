/*
 * Hosts a replication daemon as a Windows service. Main picks a configuration file path from disk
 * or the command line into a static field before the service runs. OnStart builds the daemon
 * through a factory loaded by type name and starts it on a background thread. OnStop asks the
 * daemon to close and waits for it. The start thread and OnStop share _Service and _Stopped under
 * lock(this), so a stop that comes during startup is still seen.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel;
using IDaemon;
using System.IO;

namespace PolarisRepService
{
	//	Commandes pour gérer le service :
	//
	//	.\installutil .\Service\PolarisRepService.exe  [Installe le service]
	//
	//		.\installutil /i PolarisRepService.exe
	//
	//	.\installutil /u PolarisRepService.exe	[Désinstalle le service]
	//

	public class MyService:System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// Nécessaire pour le Concepteur de composants.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private IDaemon.IServiceDaemon _Service = null;
		private bool _Stopped = false;

		#region Component Designer generated code

		public System.ServiceProcess.ServiceController serviceController;
		private static String _ConfigurationFile = "";

		static void Main(string[] args)
		{

            #region Récupère le fichier de configuration

            try
            {
                // Only one match is accepted: zero or several repdconf*.xml files leave the path
                // empty, and errors such as a missing folder are swallowed by the empty catch.
                string[] aFiles = Directory.GetFiles(@"c:\etc\Polaris\", "repdconf*.xml");
                if ((aFiles?.Length ?? 0) == 1)
                {
                    _ConfigurationFile = aFiles[0];
                }
            }
            catch { }

            if (args != null)
            {
                foreach (String elm in args)
                {
                    // REP tools peuvent spécifier un fichier de configuration
                    if (elm.ToLower().StartsWith("conf="))
                    {
                        // A "conf=" argument overrides the file found on disk, and with several
                        // such arguments the last one wins; the prefix test ignores case, so
                        // "CONF=d:\a.xml" gives "d:\a.xml".
                        _ConfigurationFile = elm.Substring("conf=".Length);
                    }
                }
            }
            #endregion Récupère le fichier de configuration
         

            // Run blocks until the service process stops, so the configuration path must already
            // be set here.
            System.ServiceProcess.ServiceBase.Run(new MyService());
		}

		public MyService():base()
		{
			InitializeComponent();
		}
		 

		~MyService()
		{
		}
		/// <summary>
		/// Initialisation 
		/// </summary>
		private void InitializeComponent()
		{ 
			this.serviceController = new System.ServiceProcess.ServiceController();
			this.serviceController.ServiceName ="PolaREP";
			this.CanShutdown = true;
			this.ServiceName = "Service de réplication Polaris";
		}

		/// <summary> 
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		protected override void OnStart(string[] args)
		{
			// 10 * 60 * 1000 = 600000 ms, ten minutes of extra start time.
			RequestAdditionalTime(10 * 60 * 1000);

            // The daemon starts on its own thread so OnStart returns at once; a failure there
            // calls Stop, which ends in OnStop.
            System.Threading.Thread oThreadStart = new System.Threading.Thread(() =>
            {
                try
                {
                    // If the type name does not resolve, GetType returns null and CreateInstance
                    // throws; that exception and any later one reach the catch below.
                    IDaemon.IServiceCreateRepDaemon oCreateDaemon = System.Activator.CreateInstance(Type.GetType("RepDaemon.ServiceCreateRepDaemon, RepDaemon")) as IDaemon.IServiceCreateRepDaemon;
                    // _Service is set before Start, so OnStop can close a daemon that is still
                    // starting. After a stop the daemon isn't started.
                    lock (this)
                    {
                        if (this._Stopped)
                        {
                            return;
                        }
                        this._Service = oCreateDaemon.CreateServiceDaemon(_ConfigurationFile);
                    }
                    if (_Service.Start() == false)
                    {
                        // K.O
                        this.Stop();
                    }
                }
                catch
                {
                    // K.O
                    this.Stop();
                }
            });

            oThreadStart.Start();
		}

        protected override void OnStop()
        {
            lock (this)
            {
                // Once this flag is set under the shared lock, the start thread has either already
                // assigned _Service or will return without creating one.
                this._Stopped = true;
            }
            if (this._Service != null)
            {
                // The first extra stop time is 60000 ms, one minute.
                int nTimeOut = 60 * 1000;
                try
                {
                    this.RequestAdditionalTime(nTimeOut);
                }
                catch{ }

                // Planifie l'arrêt du daemon
                this._Service.PlanifyClose(1);

                // Polls once a second and raises the requested time by 1000 ms per round, so after
                // five rounds it asks for 65000 ms; a failed request is ignored.
                while (!this._Service.WaitForStop(1000))
                {
                    nTimeOut += 1000;
                    try
                    {
                        this.RequestAdditionalTime(nTimeOut);
                    }
                    catch{ }
                }
                this._Service = null;
            }
        }
	}
}
