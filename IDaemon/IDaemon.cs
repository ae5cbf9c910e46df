namespace IDaemon
{
	public interface IServiceCreateRepDaemon
	{
		IServiceDaemon CreateServiceDaemon(string configFileName);
	}

	public interface IServiceDaemon
	{
		bool Start();

		/// <summary>
		/// Planifie l'arrêt du daemon dans nSeconds secondes.
		/// </summary>
		void PlanifyClose(int nSeconds);

		/// <summary>
		/// Vrai dès que le daemon s'est arrêté dans les nTimeOut millisecondes.
		/// </summary>
		bool WaitForStop(int nTimeOut);
	}
}
