// Stand-in for the replication engine RepDaemon: the daemon reads its configuration file as XML and runs until it
// is closed. It replicates nothing.
using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace RepDaemon
{
	/// <summary>
	/// Start parses the configuration file as XML and signals stopped if that fails; PlanifyClose
	/// signals it by timer, and WaitForStop waits for it.
	/// </summary>
	public class ServiceCreateRepDaemon : IDaemon.IServiceCreateRepDaemon
	{
		public IDaemon.IServiceDaemon CreateServiceDaemon(string configFileName)
		{
			return new ServiceDaemon(configFileName);
		}
	}

	public class ServiceDaemon : IDaemon.IServiceDaemon
	{
		private string _ConfigurationFile;
		private ManualResetEvent _Stopped = new ManualResetEvent(false);
		private Timer _Close = null;

		public ServiceDaemon(string configFileName)
		{
			_ConfigurationFile = configFileName;
		}

		public bool Start()
		{
			try
			{
				new XmlDocument().LoadXml(File.ReadAllText(_ConfigurationFile));
			}
			catch (Exception e)
			{
				Console.WriteLine("RepDaemon : configuration \"{0}\" refusée : {1}", _ConfigurationFile, e.Message);
				_Stopped.Set();
				return false;
			}
			Console.WriteLine("RepDaemon : démarré avec {0}", _ConfigurationFile);
			return true;
		}

		public void PlanifyClose(int nSeconds)
		{
			Console.WriteLine("RepDaemon : arrêt planifié dans {0} s", nSeconds);
			_Close = new Timer(o => _Stopped.Set(), null, nSeconds * 1000, Timeout.Infinite);
		}

		public bool WaitForStop(int nTimeOut)
		{
			return _Stopped.WaitOne(nTimeOut);
		}
	}
}
