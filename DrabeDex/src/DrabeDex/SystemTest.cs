using System;
using System.ComponentModel;
using System.Linq;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// The scale's start-up test: opens the scale on the configured port and bauds, reads its
    /// firmware, checks it, shows the result on the splash and raises OnSystemTestFinished. The
    /// scale is driven on a worker thread; the splash and the event run on the creating thread.
    /// </summary>
    public class SystemTest : ISystemTest
    {
        IScale scale;
        ISplash splash;
        IConfiguration configuration;

        public SystemTest(IScale scale, ISplash splash, IConfiguration configuration)
        {
            this.scale = scale;
            this.splash = splash;
            this.configuration = configuration;
        }

        /// <summary>
        /// True when the scale answered its start-up sequence.
        /// </summary>
        public bool IsCorrectChecksum { get; private set; }

        /// <summary>
        /// True when the scale reported a firmware version.
        /// </summary>
        public bool IsCorrectVersion { get; private set; }

        public event EventHandler OnSystemTestFinished;

        public void ExecuteTests()
        {
            int port = ToInt(configuration.Port);
            int bauds = ToInt(configuration.Bauds);
            ResultFunction initialization = null;
            FirmwareInfo firmwareInfo = null;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                EventHandler<InitializationCompletedEventArgs> completed = (s, args) => initialization = args.Result;
                scale.InitializationCompleted += completed;
                scale.Initialize(port, bauds);
                scale.InitializationCompleted -= completed;

                if (initialization != null && initialization.Ok)
                {
                    firmwareInfo = scale.GetFirmwareInfo();
                }
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                IsCorrectChecksum = e.Error == null && initialization != null && initialization.Ok;
                IsCorrectVersion = IsCorrectChecksum && firmwareInfo != null && !string.IsNullOrEmpty(firmwareInfo.FirmwareVersion);

                string message = "";
                if (e.Error != null)
                    message = e.Error.Message;
                else if (initialization == null || !initialization.Ok)
                    message = "Scale not connected" + (initialization != null ? Environment.NewLine + initialization.ErrorMessage : "");
                else if (!IsCorrectVersion)
                    message = "Firmware version not valid";

                splash.ShowTestResult(firmwareInfo, message);

                if (OnSystemTestFinished != null)
                {
                    OnSystemTestFinished(this, EventArgs.Empty);
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The digits of a setting, so "COM2" gives 2 and "38400" gives 38400. No digits give 0.
        /// </summary>
        static int ToInt(string value)
        {
            int result;
            int.TryParse(new string((value ?? "").Where(char.IsDigit).ToArray()), out result);
            return result;
        }
    }
}
