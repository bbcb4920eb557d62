/*
 * Checks that DataServiceControlPresencia.Fichar works as a toggle for each user. The first call
 * opens an entry and returns true, and the next call for the same user closes it and returns
 * false. Traced: ana in, luis in, ana out, ana in the next day gives three rows, two of them
 * without Salida.
 */
using System;
using DRADEVO.Modules.ControlPresencia;
using Xunit;

namespace Tests.PelbeRenScale
{
    public class ControlPresenciaTests
    {
        [Fact]
        public void EachUserClocksInThenOutOfTheirOwnEntry()
        {
            BaseDatosPrueba baseDatos = new BaseDatosPrueba();
            DataServiceControlPresencia presencia = new DataServiceControlPresencia(baseDatos);
            DateTime ocho = new DateTime(2026, 3, 10, 8, 0, 0);

            Assert.True(presencia.Fichar("ana", ocho));
            Assert.True(presencia.Fichar("luis", ocho.AddMinutes(5)));
            Assert.False(presencia.Fichar("ana", ocho.AddHours(8)));
            // A new clock-in opens a new entry; the closed one keeps its times.
            Assert.True(presencia.Fichar("ana", ocho.AddDays(1)));

            Assert.Equal(3, Convert.ToInt32(baseDatos.Consultar("SELECT COUNT(*) FROM ControlPresencia")));
            // Ana's first entry, found by its clock-in time, holds the clock-out time eight hours
            // later.
            Assert.Equal(ocho.AddHours(8), Convert.ToDateTime(baseDatos.Consultar("SELECT Salida FROM ControlPresencia WHERE Usuario = @Usuario AND Entrada = @Entrada", "@Usuario", "ana", "@Entrada", ocho)));
            Assert.Equal(2, Convert.ToInt32(baseDatos.Consultar("SELECT COUNT(*) FROM ControlPresencia WHERE Salida IS NULL")));
        }
    }
}
