/*
 * SystemTest is run the way start-up does with a spy in place of the splash. Run sets the port and
 * speed, starts ExecuteTests, and pumps the dispatcher until OnSystemTestFinished fires. The test
 * then reads the checksum and version flags and what the splash was given. The simulated scale
 * passes; the real Scale class, with no device answering, fails with a message.
 */
using System;
using DrabeDex;
using EPELSA;
using Xunit;
using ScaleSettings = EPELSA.Configuration;

namespace Tests.DrabeDex
{
    /// <summary>
    /// The start-up system test as MainController runs it: the scale is opened on the configured
    /// port and bauds, its firmware read and checked, and the result shown on the splash.
    /// </summary>
    [Collection("Configuration.xml")]
    public class StartTests
    {
        /// <summary>
        /// The spy keeps the last firmware and message it is shown; OnClose is never raised here.
        /// </summary>
        private class SplashSpy : ISplash
        {
            public FirmwareInfo FirmwareInfo { get; private set; }
            public string Message { get; private set; }
            public event EventHandler OnClose;

            public void ShowTestResult(FirmwareInfo firmwareInfo, string message)
            {
                FirmwareInfo = firmwareInfo;
                Message = message;
            }
        }

        private static SystemTest Run(IScale scale, SplashSpy splash)
        {
            ScaleSettings settings = new ScaleSettings();
            settings.Port = "COM2";
            settings.Bauds = "38400";
            // The settings carry the port and bauds that SystemTest opens the scale with.
            SystemTest test = new SystemTest(scale, splash, settings);
            bool finished = false;
            test.OnSystemTestFinished += (sender, e) => finished = true;
            test.ExecuteTests();
            // The test finishes through the dispatcher, so Wait.Until must pump it, giving up
            // after its default 15 seconds.
            Assert.True(Wait.Until(() => finished), "the system test never finished");
            return test;
        }

        [Fact]
        public void SimulatedScalePassesAndShowsItsFirmware()
        {
            SplashSpy splash = new SplashSpy();

            SystemTest test = Run(new MockScale(), splash);

            Assert.True(test.IsCorrectChecksum);
            Assert.True(test.IsCorrectVersion);
            Assert.Equal("BPTC-SPEN000000-0.11", splash.FirmwareInfo.FirmwareVersion);
            // An empty message means no failure was reported.
            Assert.Equal("", splash.Message);
        }

        [Fact]
        public void ScaleThatDoesNotAnswerFailsTheTest()
        {
            SplashSpy splash = new SplashSpy();

            // The real Scale finds no device on COM2, so no firmware is read.
            SystemTest test = Run(new Scale(), splash);

            Assert.False(test.IsCorrectChecksum);
            Assert.False(test.IsCorrectVersion);
            Assert.Null(splash.FirmwareInfo);
            Assert.StartsWith("Scale not connected", splash.Message);
        }
    }
}
