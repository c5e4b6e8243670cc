/*
 * Exercises gauge-constant parsing and storage. Constant builds a 56-field comma-separated string.
 * The conversion tests check the rounded and defaulted properties directly, while the storage
 * tests upload through GaugeService or SoloServerRespositry and read the row back with plain
 * ADO.NET over the entity context's connection. Serial numbers are unique per call, so rows from
 * earlier runs never match a lookup.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Jalredex.PlusLoader.Service.Repositry;
using Xunit;

namespace Jalredex.PlusLoader.Service.Tests
{
    public class GaugeServiceTests
    {
        /// <summary>
        /// Every field defaults to 0.1234567, with field 5 blank and fields 7 and 8 set to
        /// 1.234567, so the asserts can tell the rounding rules apart; last replaces field 55 so
        /// one test can feed it a non-numeric value.
        /// </summary>
        private static GaugeConstant Constant(string serialNumber, string date, string last = "0.1234567")
        {
            string[] fields = Enumerable.Repeat("0.1234567", 56).ToArray();
            fields[0] = serialNumber;
            fields[1] = date;
            fields[5] = "";
            fields[7] = fields[8] = "1.234567";
            fields[55] = last;
            return new GaugeConstant { GaugeSerialNo = 7, Constant = string.Join(",", fields), CustomerName = "Acme", CustomerID = 42 };
        }

        private static string UniqueSerialNumber()
        {
            // T plus the first 12 hex digits of a new Guid gives a 13-character serial that only
            // the rows written by this call will carry.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static object[] ReadRow(string serialNumber)
        {
            using (DbConnection connection = new PlusLoaderConstantsEntities().Database.Connection)
            using (DbCommand command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "SELECT \"Id\", \"Date\", \"GaugeSerialNo\", \"CustomerName\", \"CustomerID\", \"MoistureConstantE\", \"A1\", \"ThinLayerR2\" FROM \"PlusloaderCalibration\" WHERE \"SerialNumber\" = @serial";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "serial";
                parameter.Value = serialNumber;
                command.Parameters.Add(parameter);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    object[] row = new object[reader.FieldCount];
                    // Gives null when no row matches the serial, which the failed-upload test
                    // relies on to show nothing was stored.
                    return reader.Read() && reader.GetValues(row) > 0 ? row : null;
                }
            }
        }

        [Fact]
        public void AddGaugeConstantStoresParsedRowAndEachUploadAddsOne()
        {
            string first = UniqueSerialNumber();
            string second = UniqueSerialNumber();

            Assert.True(new GaugeService().AddGaugeConstant(Constant(first, "2026-12-01 10:30:00")));
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The second upload runs under German culture, where the decimal separator is a comma;
            // the later equality of every column after the date shows that parsing does not follow
            // the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(new GaugeService().AddGaugeConstant(Constant(second, "")));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            object[] row = ReadRow(first);
            // Skip(1) drops the generated Id; the expected values show 0.1234567 stored as
            // 0.123457 in MoistureConstantE, 1.234567 as 1.23457 in A1, and ThinLayerR2 left
            // unrounded.
            Assert.Equal(new object[] { new DateTime(2026, 12, 1, 10, 30, 0), 7, "Acme", 42, 0.123457m, 1.23457m, 0.1234567m }, row.Skip(1));
            object[] next = ReadRow(second);
            // The later upload must receive a larger Id than the first.
            Assert.True((int)next[0] > (int)row[0]);
            Assert.Equal(DBNull.Value, next[1]);
            Assert.Equal(row.Skip(2), next.Skip(2));
        }

        [Fact]
        public void ConvertRoundsEAndCToSixPlacesFAndABToFiveAndLeavesThinLayer()
        {
            PlusloaderCalibration calibration = SoloServerRespositry.ConvertToPlusloaderCalibration(Constant("SN1", ""));

            Assert.Equal(new[] { 0.123457m, 1.23457m, 1.23457m, 0.12346m, 0.123457m, 0.1234567m, 0.1234567m },
                new[] { calibration.MoistureConstantE, calibration.MoistureConstantF, calibration.A1, calibration.B12, calibration.C12, calibration.ThinLayerA1, calibration.ThinLayerR2 });
        }

        [Fact]
        public void ConvertGivesZeroForBlankOrNonNumericAndNullForBlankDate()
        {
            PlusloaderCalibration calibration = SoloServerRespositry.ConvertToPlusloaderCalibration(Constant("SN1", "", "end"));

            Assert.Null(calibration.Date);
            Assert.Equal(0, calibration.Moisture);
            Assert.Equal(0m, calibration.ThinLayerR2);
        }

        [Fact]
        public void UploadConstantWithTooFewFieldsThrowsAndStoresNothing()
        {
            string serialNumber = UniqueSerialNumber();

            // Only four fields are given, far fewer than the 56 Constant builds, so the upload
            // must throw before anything reaches the table.
            Assert.ThrowsAny<Exception>(() => SoloServerRespositry.UploadConstant(new GaugeConstant { Constant = serialNumber + ",2026-12-01,,1" }));
            Assert.Null(ReadRow(serialNumber));
        }
    }
}
