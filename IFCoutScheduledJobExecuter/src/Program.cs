/*
 * Runs a schedule given as the first command-line argument. It reads the schedule, passes each
 * configuration in turn to ProcessOneConfiguration and shows any problem in a message box. At the
 * end it kills its own process.
 */
using IFCoutScheduledJobExecuter;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal class Program
{
    private static void Main(string[] args)
    {
        try
        {
            // Index 0 is the program path, so index 1 is the schedule file; without it, the index
            // error reaches the outer catch.
            string jobfile = System.Environment.GetCommandLineArgs()[1];
            if (System.IO.File.Exists(jobfile))
            {
                IFCoutScheduledJobExecuter.ScheduleData ScData = null;

                try
                {
                    // A false result falls through with no message; only a schedule that is read
                    // successfully but lacks ConfigFiles reaches Error 4.
                    if (GlobalVars.ReadScheduleFile(ref ScData, jobfile))
                    {
                        if (ScData != null && ScData.ConfigFiles != null)
                        {
                            if (ScData.ConfigFiles.Count == 0)
                            {
                                MessageBox.Show(ScData.ScheduleName + " has no configurations ");
                                // This return, like the one after Error 14, leaves Main before the
                                // Kill below.
                                return;
                            }

                            foreach (IFCoutScheduledJobExecuter.IFCCloudSettings CloudSettings in ScData.ConfigFiles)
                            {
                                try
                                {
                                    // ProcessOneConfiguration catches errors from RunExport
                                    // itself, so this handler sees only exceptions thrown outside
                                    // that try.
                                    GlobalVars.ProcessOneConfiguration(CloudSettings, ScData);
                                }
                                catch (Exception exc)
                                {
                                    MessageBox.Show("Error 12 " + exc.Message);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("Error 4 reading File :" + jobfile);
                        }
                    }
                }
                catch (Exception exc)
                {
                     MessageBox.Show("Error 14 reading File :" + jobfile + " " +  exc.Message);
                    return;
                }
            }
            else
            {
                MessageBox.Show("File :" + jobfile + " cannot be found [5]");
            }
        }
        catch (Exception exc)
        {
              MessageBox.Show("Error 12 :" + exc.Message);
        }
        try
        {
            // Ends the process at once; a failure to do so is ignored, and Main then returns
            // normally.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
          
        }
        catch
        {
        }
        
    }


}
