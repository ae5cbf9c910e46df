// Stand-in for Windows' service control manager and InstallUtil, where they are missing: ServiceBase.Run runs the
// service on the console until it stops itself or a line is read, and the installers print what Windows would
// register or remove. It registers and controls no real service.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.Threading;

namespace System.ServiceProcess
{
	/// <summary>
	/// ServiceBase.Run calls OnStart, then blocks until Stop runs OnStop once and signals; reading
	/// a console line also calls Stop. Installers print their settings, and InstallUtil runs every
	/// exported Installer type marked RunInstaller(true).
	/// </summary>
	public enum ServiceAccount
	{
		LocalSystem
	}

	public enum ServiceStartMode
	{
		Automatic
	}

	public class ServiceController
	{
		public string ServiceName { get; set; }
	}

	public class ServiceBase : Component
	{
		private int _nStop = 0;
		private ManualResetEvent _Stopped = new ManualResetEvent(false);

		public bool CanShutdown { get; set; }
		public string ServiceName { get; set; }

		public static void Run(ServiceBase service)
		{
			// Calls OnStart directly on this thread, unlike .NET, whose Run hands the service to
			// the service control manager.
			service.OnStart(new string[0]);
			Console.WriteLine("Service \"{0}\" en cours d'exécution", service.ServiceName);

			// Une ligne ou la fin de l'entrée standard demande l'arrêt
			Thread oConsole = new Thread(() =>
			{
				Console.ReadLine();
				service.Stop();
			});
			oConsole.IsBackground = true;
			oConsole.Start();

			service._Stopped.WaitOne();
			Console.WriteLine("Service \"{0}\" arrêté", service.ServiceName);
		}

		public void RequestAdditionalTime(int milliseconds)
		{
			// Only prints, unlike .NET, which asks the service control manager for more time.
			Console.WriteLine("RequestAdditionalTime {0} ms", milliseconds);
		}

		public void Stop()
		{
			if (Interlocked.Exchange(ref _nStop, 1) == 0)
			{
				OnStop();
				_Stopped.Set();
			}
		}

		protected virtual void OnStart(string[] args)
		{
		}

		protected virtual void OnStop()
		{
		}
	}

	public class ServiceProcessInstaller : Installer
	{
		public ServiceAccount Account { get; set; }
		public string Password { get; set; }
		public string Username { get; set; }

		public override void Install()
		{
			Console.WriteLine("Compte : {0}", Account);
		}
	}

	public class ServiceInstaller : Installer
	{
		public string Description { get; set; }
		public string DisplayName { get; set; }
		public string ServiceName { get; set; }
		public ServiceStartMode StartType { get; set; }

		public override void Install()
		{
			Console.WriteLine("Service : {0}", ServiceName);
			Console.WriteLine("Nom affiché : {0}", DisplayName);
			Console.WriteLine("Description : {0}", Description);
			Console.WriteLine("Démarrage : {0}", StartType);
		}

		public override void Uninstall()
		{
			Console.WriteLine("Service supprimé : {0}", ServiceName);
		}
	}
}

namespace System.Diagnostics
{
	public class EventLogInstaller : Installer
	{
		public int CategoryCount { get; set; }
		public string CategoryResourceFile { get; set; }
		public string Log { get; set; }
		public string MessageResourceFile { get; set; }
		public string ParameterResourceFile { get; set; }
		public string Source { get; set; }

		public override void Install()
		{
			Console.WriteLine("Journal : {0}, source : {1}", Log, Source);
		}

		public override void Uninstall()
		{
			Console.WriteLine("Source supprimée : {0} (journal {1})", Source, Log);
		}
	}
}

namespace System.Configuration.Install
{
	public class Installer : Component
	{
		public List<Installer> Installers { get; } = new List<Installer>();

		public virtual void Install()
		{
			foreach (Installer oInstaller in Installers)
			{
				oInstaller.Install();
			}
		}

		public virtual void Uninstall()
		{
			foreach (Installer oInstaller in Installers)
			{
				oInstaller.Uninstall();
			}
		}
	}

	public static class InstallUtil
	{
		// installutil [/i|/u] ASSEMBLY : sans option, installe
		public static int Main(string[] args)
		{
			bool bUninstall = args.Length > 1 && args[0] == "/u";
			Assembly oAssembly;
			try
			{
				oAssembly = Assembly.LoadFrom(args[args.Length - 1]);
			}
			catch (Exception e)
			{
				Console.WriteLine("Impossible de charger l'assembly : {0}", e.Message);
				return 1;
			}

			foreach (Type oType in oAssembly.GetExportedTypes())
			{
				RunInstallerAttribute oRunInstaller = Attribute.GetCustomAttribute(oType, typeof(RunInstallerAttribute)) as RunInstallerAttribute;
				if (typeof(Installer).IsAssignableFrom(oType) && oRunInstaller != null && oRunInstaller.RunInstaller)
				{
					Installer oInstaller = (Installer)Activator.CreateInstance(oType);
					if (bUninstall)
					{
						oInstaller.Uninstall();
					}
					else
					{
						oInstaller.Install();
					}
				}
			}
			return 0;
		}
	}
}
