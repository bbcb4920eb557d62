/*
 * Two helpers with no database are checked here: the mapping from SQL Server error numbers to
 * TipoErrorSQL, and the EAN-13 check digit.
 */
using System;
using DrabeDex;
using Xunit;

namespace Tests.DrabeDex
{
    public class RulesTests
    {
        /// <summary>
        /// 4060 (cannot open database) and 18456 (login failed) are both login problems; 53 is the
        /// network error; 2627 is a key violation; any unlisted number maps to undefined.
        /// </summary>
        [Theory]
        [InlineData(4060, TipoErrorSQL.ErrorIdentificacionBaseDatos)]
        [InlineData(18456, TipoErrorSQL.ErrorIdentificacionBaseDatos)]
        [InlineData(53, TipoErrorSQL.ErrorConexion)]
        [InlineData(2627, TipoErrorSQL.PrimaryKeyDuplicada)]
        [InlineData(0, TipoErrorSQL.ErrorNoDefinido)]
        public void SqlErrorNumbersMapToTheirKind(int number, TipoErrorSQL kind)
        {
            Assert.Equal(kind, ErrorSQL.GetTipoErrorByErrorNumber(number));
        }

        [Fact]
        public void Ean13CheckDigitNeedsTwelveDigits()
        {
            // Odd places 4+0+3+1+3+9 = 20, even places 3 × (0+6+8+3+3+3) = 69, sum 89, and 10 − 9
            // = 1.
            Assert.Equal("1", HelperString.GetEAN13DigitControl("400638133393"));
            // A sum that is a multiple of ten gives 0, not 10.
            Assert.Equal("0", HelperString.GetEAN13DigitControl("400000000002"));
            // With eleven digits the helper returns an empty string instead of a digit.
            Assert.Equal("", HelperString.GetEAN13DigitControl("40063813339"));
        }
    }
}
