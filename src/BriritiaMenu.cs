using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal static class BriritiaMenu
{
    [STAThread]
    private static int Main(string[] args)
    {
        try
        {
            // The only accepted option is exactly one "--ias" argument; any other non-empty
            // argument list is rejected before anything starts.
            bool autoIas = args.Length == 1 && args[0] == "--ias";
            if (args.Length != 0 && !autoIas) throw new ArgumentException("Onbekende startoptie.");
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string script = Path.Combine(baseDirectory, "Briritia-Keuzemenu.ps1");
            if (!File.Exists(script))
                throw new FileNotFoundException("Het menu-opstartbestand ontbreekt. Gebruik Herstellen bij de MSI-installatie.", script);

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "WindowsPowerShell", "v1.0", "powershell.exe");
            // The script path is quoted so a base directory containing spaces still reaches -File
            // as one argument.
            info.Arguments = "-NoProfile -ExecutionPolicy Bypass -STA -WindowStyle Hidden -File \"" + script + "\"" + (autoIas ? " -InitialAction IAS" : "");
            info.WorkingDirectory = baseDirectory;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            using (Process process = Process.Start(info))
            {
                if (process == null) throw new IOException("Windows heeft het keuzemenu niet gestart.");
                // A start that stays running past 1.2 seconds counts as success; only an early
                // exit with a nonzero code is reported, so later menu failures never reach this
                // dialog.
                if (process.WaitForExit(1200) && process.ExitCode != 0)
                    throw new IOException("Het keuzemenu is afgesloten met foutcode " + process.ExitCode + ". Controleer de logboeken.");
            }
            return 0;
        }
        catch (Exception error)
        {
            string logPath = "";
            // Logging failures are swallowed so the dialog still appears; logPath then stays empty
            // and the dialog omits the log line.
            try
            {
                string logsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"A.Decompress\Logs");
                Directory.CreateDirectory(logsPath);
                // Millisecond precision keeps two failures in the same second from overwriting one
                // log.
                logPath = Path.Combine(logsPath, "Menu-Start_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".log");
                File.WriteAllText(logPath, error.ToString());
            }
            catch
            {
            }
            MessageBox.Show(error.Message + (logPath.Length > 0 ? "\r\nLogbestand: " + logPath : ""), "Briritia en IAS 17.15", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Exit code 1 signals any early failure; 0 means the menu was handed off.
            return 1;
        }
    }
}
