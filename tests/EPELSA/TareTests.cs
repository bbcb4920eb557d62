using DrabeDex;
using EPELSA;
using Xunit;

namespace Tests.EPELSA
{
    /// <summary>
    /// The toolbar's tare keys, through the project's simulated scale: what its results tell the
    /// program (ExistsTare, Ok, the error and its text for the popup).
    /// </summary>
    public class TareTests
    {
        [Fact]
        public void ButtonTareIsSetThenBlocksANumericTareThenIsRemoved()
        {
            MockScale scale = new MockScale();

            TareResult set = scale.Tare();
            TareResult numeric = scale.Tare(100, true);
            TareResult removed = scale.RemoveTare(false);
            TareResult again = scale.RemoveTare(false);

            Assert.True(set.Ok);
            Assert.True(set.ExistsTare);
            Assert.False(numeric.Ok);
            Assert.Equal(TypeScaleError.Tara_Ya_Existe, numeric.Error);
            Assert.NotEqual(numeric.Error.ToString(), numeric.ErrorMessage);
            Assert.True(removed.Ok);
            Assert.False(removed.ExistsTare);
            Assert.False(again.Ok);
            Assert.Equal(TypeScaleError.No_Se_Puede_Quitar_Tara_No_Existe, again.Error);
        }
    }
}
