using System;
using System.Collections.Generic;
using System.IO;
using DrabeDex;
using Xunit;
using ScaleSettings = EPELSA.Configuration;

namespace Tests.DrabeDex
{
    /// <summary>
    /// The sale model as MainController builds it on the simulated scale and the stored settings
    /// (Configuration.xml, removed afterwards). Needs the SQL stand-in that tests/run.sh starts.
    /// Paths that create a Seller, an Item or a printer need WPF and are left to the program.
    /// </summary>
    [Collection("Configuration.xml")]
    public class ModelSaleTests : IDisposable
    {
        private readonly string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration.xml");
        private readonly List<SaleMessageType> messages = new List<SaleMessageType>();

        public ModelSaleTests()
        {
            File.Delete(fileName);
        }

        public void Dispose()
        {
            File.Delete(fileName);
        }

        private ModelSale NewModel(ScaleSettings settings)
        {
            ModelSale model = new ModelSale(new MockScale(), settings);
            model.OnSaleMessage += (sender, e) => messages.Add(e.MessageType);
            return model;
        }

        [Fact]
        public void TotalWithNoSellerChosenIsRefused()
        {
            ModelSale model = NewModel(new ScaleSettings());
            model.Initialize();

            Assert.False(model.DoTotal());
            Assert.Equal(SaleMessageType.SellerNotSelected, messages[messages.Count - 1]);
        }

        [Fact]
        public void SaleGoesOfflineWhenTheServerIsLostAndBackWhenItAnswers()
        {
            ScaleSettings settings = new ScaleSettings();
            ModelSale model = NewModel(settings);
            model.Initialize();
            Assert.False(model.IsOnLine);
            Assert.Equal(SaleMessageType.OnlyLocalConnection, Assert.Single(messages));

            // The network region stores a server; the next sale start picks it up.
            settings.IsConnectedToServer = true;
            settings.NetworkServer = settings.LocalServer;
            settings.Save();
            model.Initialize();
            Assert.True(model.IsOnLine);
            Assert.Equal(SaleMessageType.ServerConnection, messages[1]);

            // ModelDocument reports a lost server this way before writing locally.
            ((ModelDocument)model.ModelDocument).SendDocumentMessage(DocumentMessageType.ConnectionOffLine, "");
            Assert.True(Wait.Until(() => !model.IsOnLine));

            // Polling every 5 seconds finds the server again.
            Assert.True(Wait.Until(() => model.IsOnLine, 20000));
            Assert.Equal(SaleMessageType.ConnectionAvailable, messages[messages.Count - 1]);
        }
    }
}
