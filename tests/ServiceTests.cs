/*
 * Runs the built service and installutil under mono as child processes and checks what they print.
 * The tests share one random folder under the system temp path, and Configuration creates
 * directories and minimal XML files inside it. Run answers the daemon's start message with a line
 * on standard input, which stops the console service loop. It fails the test unless the output
 * closes within 60 seconds and the process exits with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PolarisRepService.Tests
{
	public class ServiceTests
	{
		private static readonly string _Bin = AppDomain.CurrentDomain.BaseDirectory;
		private static readonly string _Temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		// Lance un programme construit sous mono, comme un utilisateur, et rend sa sortie
		private static string Run(string sDirectory, string sProgram, params string[] aArgs)
		{
			// Each argument is wrapped in quotes; with no arguments, string.Join gives "", so the
			// command still ends with an empty quoted argument.
			ProcessStartInfo oStartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(_Bin, sProgram) + "\" \"" + string.Join("\" \"", aArgs) + "\"");
			oStartInfo.WorkingDirectory = sDirectory;
			oStartInfo.UseShellExecute = false;
			oStartInfo.RedirectStandardInput = true;
			oStartInfo.RedirectStandardOutput = true;
			oStartInfo.StandardOutputEncoding = Encoding.UTF8;
			// Makes the child write UTF-8 to match StandardOutputEncoding, so accented messages
			// such as "arrêté" compare equal.
			oStartInfo.EnvironmentVariables["LANG"] = "C.UTF-8";
			using (Process oProcess = Process.Start(oStartInfo))
			{
				// Reads on a task so the wait below can time out. A daemon that never reports
				// starting gets no line, so the process must end by itself.
				Task<string> oRead = Task.Run(() =>
				{
					string sLine, sOutput = "";
					while ((sLine = oProcess.StandardOutput.ReadLine()) != null)
					{
						sOutput += sLine + "\n";
						if (sLine.StartsWith("RepDaemon : démarré"))
						{
							oProcess.StandardInput.WriteLine();
						}
					}
					return sOutput;
				});
				// The read ends only when standard output closes, normally when the process exits;
				// after 60 s the process is killed and the assert fails.
				bool bEnded = oRead.Wait(60 * 1000);
				if (!bEnded)
				{
					oProcess.Kill();
				}
				Assert.True(bEnded);
				// ExitCode can be read only after the process has exited.
				oProcess.WaitForExit();
				Assert.Equal(0, oProcess.ExitCode);
				return oRead.Result;
			}
		}

		private static string Configuration(string sDirectory, string sName)
		{
			string sFile = Path.Combine(Directory.CreateDirectory(sDirectory).FullName, sName);
			// Minimal well-formed XML that the daemon's LoadXml accepts.
			File.WriteAllText(sFile, "<repd />");
			return sFile;
		}

		[Fact]
		public void StartRunsTheDaemonWithItsConfigurationUntilALineStopsIt()
		{
			string sConfigurationFile = Configuration(_Temp, "repd.xml");
			string sOutput = Run(_Bin, "PolarisRepService.exe", "conf=" + sConfigurationFile);
			Assert.Contains("RepDaemon : démarré avec " + sConfigurationFile + "\n", sOutput);
			// One Contains checks both messages and that they come in this order.
			Assert.Contains("RequestAdditionalTime 60000 ms\nRepDaemon : arrêt planifié dans 1 s\n", sOutput);
			Assert.EndsWith("arrêté\n", sOutput);
		}

		[Fact]
		public void ARefusedConfigurationStopsTheServiceByItself()
		{
			string sOutput = Run(_Bin, "PolarisRepService.exe", "conf=" + Path.Combine(_Temp, "missing.xml"));
			Assert.Contains("missing.xml\" refusée", sOutput);
			Assert.EndsWith("arrêté\n", sOutput);
		}

		[Fact]
		public void TheConfigurationIsTheSingleFolderMatchUnlessConfIsGiven()
		{
			string sDirectory = Path.Combine(_Temp, "folder");
			string sFolder = @"c:\etc\Polaris\";
			Configuration(Path.Combine(sDirectory, sFolder), "repdconf1.xml");
			// The expected name is built from sFolder alone, so the service must report the match
			// under that folder path, not under the working directory.
			Assert.Contains("démarré avec " + Path.Combine(sFolder, "repdconf1.xml") + "\n", Run(sDirectory, "PolarisRepService.exe"));

			// conf= l'emporte, quelle que soit la casse du préfixe ; le dernier gagne et garde sa casse
			string sConfigurationFile = Configuration(sDirectory, "Repd.XML");
			// The missing file is given first and the uppercase CONF= last, so only the last
			// argument can produce this start message.
			Assert.Contains("démarré avec " + sConfigurationFile + "\n", Run(sDirectory, "PolarisRepService.exe", "conf=" + Path.Combine(_Temp, "missing.xml"), "CONF=" + sConfigurationFile));

			Configuration(Path.Combine(sDirectory, sFolder), "repdconf2.xml");
			// A second match in the folder leaves no single match, so the expected name is empty
			// and Start refuses it.
			Assert.Contains("configuration \"\" refusée", Run(sDirectory, "PolarisRepService.exe"));
		}

		[Fact]
		public void InstallRegistersTheServiceAndItsEventLog()
		{
			string sOutput = Run(_Bin, "installutil.exe", "/i", "PolarisRepService.exe");
			// The expected name is read from a service instance, so this check follows any change
			// to its ServiceName.
			Assert.Contains("Service : " + new MyService().ServiceName + "\n", sOutput);
			Assert.Contains("Nom affiché : Service de réplication Polaris\n", sOutput);
			Assert.Contains("Description : Ce service assure la transmission des données de l'application Polaris à travers", sOutput);
			Assert.Contains("Compte : LocalSystem\n", sOutput);
			Assert.Contains("Démarrage : Automatic\n", sOutput);
			Assert.Contains("Journal : Polaris (Réplication), source : Service\n", sOutput);
		}

		[Fact]
		public void UninstallRemovesTheServiceAndItsEventSource()
		{
			string sOutput = Run(_Bin, "installutil.exe", "/u", "PolarisRepService.exe");
			Assert.Contains("Service supprimé : " + new MyService().ServiceName + "\n", sOutput);
			Assert.Contains("Source supprimée : Service (journal Polaris (Réplication))\n", sOutput);
			// The account installer overrides only Install, so uninstalling prints no account.
			Assert.DoesNotContain("Compte", sOutput);
		}
	}
}
