// The host program: `Host.exe <farm file> <web root> <port>` serves the web root on 127.0.0.1 at the port and each
// web application's port;
// `Host.exe <farm file> run-job <job name>` runs a timer job once. The SharePoint setup folder is the setting
// SHAREPOINT_SETUP_PATH, else sites/hive (the web root's folders in the "14 hive" layout).
using System;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace ElriFen.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Host.exe <farm file> <web root> <port>\n       Host.exe <farm file> run-job <job name>");
                return 2;
            }
            string farmPath = Path.GetFullPath(args[0]);
            string setupPath = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");
            setupPath = Path.GetFullPath(string.IsNullOrEmpty(setupPath) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../sites/hive") : setupPath);
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farmPath);
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setupPath);
            SPFarm farm = FarmTasks.Open(farmPath);
            if (args[1] == "run-job")
                return RunJob(farm, args[2]);

            string webRoot = Path.GetFullPath(args[1]);
            CopyAssemblies(Path.Combine(webRoot, "bin"));
            new Server(webRoot, farmPath, setupPath).Serve(int.Parse(args[2]), farm.WebApplications.Select(a => a.GetResponseUri(SPUrlZone.Default)));
            return 0;
        }

        private static int RunJob(SPFarm farm, string name)
        {
            SPJobDefinition job = FarmTasks.FindJob(farm, name);
            if (job == null)
            {
                Console.Error.WriteLine("No timer job named " + name);
                return 1;
            }
            if (job.GetType() == typeof(SPJobDefinition))
            {
                Console.Error.WriteLine("The class of the timer job " + name + " could not be loaded (its part is not in the build)");
                return 1;
            }
            Console.WriteLine("Running " + job.Title + " (" + job.GetType().FullName + ")");
            job.RunNow();
            Console.WriteLine("Done");
            return 0;
        }

        /// <summary>The web application loads the host's and the product's assemblies from the web root's bin.</summary>
        private static void CopyAssemblies(string bin)
        {
            Directory.CreateDirectory(bin);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension == ".dll" || extension == ".exe" || extension == ".pdb")
                    File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
            }
        }
    }
}
