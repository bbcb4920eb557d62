using Informes;
using Xunit;

namespace Tests.Informes
{
    /// <summary>
    /// Every report field goes through these rules: a "{Binding Path=...}" value is bound to the
    /// row's data under that path; any other text is shown as it is.
    /// </summary>
    public class HelperBindingTests
    {
        [Fact]
        public void DetailFieldBindsToThePropertyNamedInPath()
        {
            const string valor = "{Binding Path=LabelImportWithoutInitials}";

            Assert.True(HelperBinding.IsBinding(valor));
            Assert.Equal("LabelImportWithoutInitials", HelperBinding.GetBindingPath(valor));
        }

        [Theory]
        [InlineData("Total:    12.50")]
        [InlineData(null)]
        public void PlainTextIsNotABinding(string valor)
        {
            Assert.False(HelperBinding.IsBinding(valor));
        }
    }
}
