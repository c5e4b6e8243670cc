/*
 * Turns one uploaded GaugeConstant into a PlusloaderCalibration row and saves it through an Entity
 * Framework database-first context. UploadConstant first calls ConvertToPlusloaderCalibration,
 * then opens a new context, adds the row and saves it. The conversion splits the Constant text on
 * commas and reads each field by its fixed position, from 0 through 55. Empty fields count as
 * zero, and numbers and dates are parsed in the invariant culture through the nested Convert
 * class. Bad input surfaces as an exception. No state is kept between calls apart from the
 * connection string name.
 */
using System;
using System.Globalization;

namespace Jalredex.PlusLoader.Service.Repositry
{
    /// <summary>
    /// Arrives as the JSON upload body. Constant holds the whole calibration as one comma-separated
    /// line of at least 56 fields, read by position, while the other properties are copied across
    /// to the row as they stand.
    /// </summary>
    public class GaugeConstant
    {
        public int ConstantID { get; set; }
        public int GaugeSerialNo { get; set; }
        public string Constant { get; set; }
        public int LicenseID { get; set; }
        public string CustomerName { get; set; }
        public int UserDefinedNumber { get; set; }
        /// <summary>
        /// May be null, and a null is stored as null in the calibration row.
        /// </summary>
        public Nullable<int> CustomerID { get; set; }
    }

    /// <summary>
    /// One row of the PlusloaderCalibrations set. SerialNumber takes field 0 of the constant line
    /// verbatim, and the customer and licence values come from the GaugeConstant.
    /// </summary>
    public class PlusloaderCalibration
    {
        public int Id { get; set; }
        public string SerialNumber { get; set; }
        public int GaugeSerialNo { get; set; }
        public int LicenseID { get; set; }
        public string CustomerName { get; set; }
        public int UserDefinedNumber { get; set; }
        public Nullable<int> CustomerID { get; set; }

        /// <summary>
        /// Null when field 1 of the line is empty. Otherwise the field is parsed with
        /// invariant-culture date rules, and unparsable text throws.
        /// </summary>
        public Nullable<DateTime> Date { get; set; }
        /// <summary>
        /// These three whole numbers come from fields 3 to 5. Each is parsed as a decimal and then
        /// rounded to the nearest integer with halves going to even, so "7.5" gives 8, "6.5" gives
        /// 6 and an empty field gives 0.
        /// </summary>
        public int DensitySystem1 { get; set; }
        public int DensitySystem2 { get; set; }
        public int Moisture { get; set; }
        /// <summary>
        /// E comes from field 6 and is rounded to 6 decimal places; F comes from field 7 and is
        /// rounded to 5.
        /// </summary>
        public decimal MoistureConstantE { get; set; }
        public decimal MoistureConstantF { get; set; }
        /// <summary>
        /// Twelve A/B/C sets fill fields 8 to 43, three fields per set, and set n starts at field 8
        /// + 3(n - 1), so A5 is field 20. A and B keep 5 decimal places and C keeps 6.
        /// </summary>
        public decimal A1 { get; set; }
        public decimal B1 { get; set; }
        public decimal C1 { get; set; }
        public decimal A2 { get; set; }
        public decimal B2 { get; set; }
        public decimal C2 { get; set; }
        public decimal A3 { get; set; }
        public decimal B3 { get; set; }
        public decimal C3 { get; set; }
        public decimal A4 { get; set; }
        public decimal B4 { get; set; }
        public decimal C4 { get; set; }
        public decimal A5 { get; set; }
        public decimal B5 { get; set; }
        public decimal C5 { get; set; }
        public decimal A6 { get; set; }
        public decimal B6 { get; set; }
        public decimal C6 { get; set; }
        public decimal A7 { get; set; }
        public decimal B7 { get; set; }
        public decimal C7 { get; set; }
        public decimal A8 { get; set; }
        public decimal B8 { get; set; }
        public decimal C8 { get; set; }
        public decimal A9 { get; set; }
        public decimal B9 { get; set; }
        public decimal C9 { get; set; }
        public decimal A10 { get; set; }
        public decimal B10 { get; set; }
        public decimal C10 { get; set; }
        public decimal A11 { get; set; }
        public decimal B11 { get; set; }
        public decimal C11 { get; set; }
        public decimal A12 { get; set; }
        public decimal B12 { get; set; }
        public decimal C12 { get; set; }
        /// <summary>
        /// Filled from fields 44 to 55 in declaration order and kept at whatever precision the text
        /// gives, without rounding.
        /// </summary>
        public decimal ThinLayerA1 { get; set; }
        public decimal ThinLayerB1 { get; set; }
        public decimal ThinLayerC1 { get; set; }
        public decimal ThinLayerA2 { get; set; }
        public decimal ThinLayerB2 { get; set; }
        public decimal ThinLayerC2 { get; set; }
        public decimal ThinLayerP1 { get; set; }
        public decimal ThinLayerQ1 { get; set; }
        public decimal ThinLayerR1 { get; set; }
        public decimal ThinLayerP2 { get; set; }
        public decimal ThinLayerQ2 { get; set; }
        public decimal ThinLayerR2 { get; set; }
    }
    public class PlusLoaderConstantsEntities : System.Data.Entity.DbContext
    {
        /// <summary>
        /// The connection string is looked up by this name in the application's configuration, so
        /// creating the context fails if that entry is absent.
        /// </summary>
        public PlusLoaderConstantsEntities()
            : base("name=PlusLoaderConstantsEntities")
        {
        }

        /// <summary>
        /// Throwing here stops the context from building its model from these classes. The mapping
        /// must therefore come from the model metadata that the named connection string points to.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            throw new System.Data.Entity.Infrastructure.UnintentionalCodeFirstException();
        }

        public System.Data.Entity.DbSet<GaugeConstant> GaugeConstants { get; set; }
        public System.Data.Entity.DbSet<PlusloaderCalibration> PlusloaderCalibrations { get; set; }


    }
    public static class SoloServerRespositry
    {
        /// <summary>
        /// Parsing happens before the context is opened, so a malformed line throws before any
        /// database work. The method returns true once SaveChanges succeeds, and every failure
        /// reaches the caller as an exception, so it never returns false.
        /// </summary>
        public static bool UploadConstant(GaugeConstant gaugeConstant)
        {
            PlusloaderCalibration calibration = ConvertToPlusloaderCalibration(gaugeConstant);
            // A new context is created for each call and disposed when the block exits, so uploads
            // share no tracked entities.
            using (PlusLoaderConstantsEntities entities = new PlusLoaderConstantsEntities())
            {
                try
                {
                    entities.PlusloaderCalibrations.Add(calibration);
                    // Writes the single added calibration row; database errors raised here
                    // propagate to the caller.
                    entities.SaveChanges();
                    return true;

                }
                catch (Exception)
                {
                    throw;
                }
            }


        }

        /// <summary>
        /// A null Constant throws NullReferenceException, and a line with fewer than 56 fields
        /// throws IndexOutOfRangeException. Any field other than 55 holding non-numeric text throws
        /// FormatException.
        /// </summary>
        public static PlusloaderCalibration ConvertToPlusloaderCalibration(GaugeConstant gaugeConstant)
        {
            PlusloaderCalibration result = new PlusloaderCalibration();
            // Split keeps empty entries, so "x,,5" yields three fields with an empty middle one.
            // That keeps every later field at its expected position.
            string[] constantList = gaugeConstant.Constant.Split(',');
            result.SerialNumber = constantList[0];
            result.GaugeSerialNo = gaugeConstant.GaugeSerialNo;
            result.LicenseID = gaugeConstant.LicenseID;
            result.CustomerName = gaugeConstant.CustomerName;
            result.UserDefinedNumber = gaugeConstant.UserDefinedNumber;
            result.CustomerID = gaugeConstant.CustomerID;


            // IsNullOrEmpty catches only empty text, so a field of spaces still reaches the date
            // parser and throws.
            result.Date = !string.IsNullOrEmpty(constantList[1]) ? Convert.ToDateTime(constantList[1]) : (Nullable<DateTime>)null;

            // For example, "12.6" is parsed as 12.6 and stored as 13. A value outside the int
            // range throws OverflowException.
            result.DensitySystem1 = Convert.ToInt32(Convert.ToDecimal(string.IsNullOrEmpty(constantList[3]) ? "0" : constantList[3]));
            result.DensitySystem2 = Convert.ToInt32(Convert.ToDecimal(string.IsNullOrEmpty(constantList[4]) ? "0" : constantList[4]));
            result.Moisture = Convert.ToInt32(Convert.ToDecimal(string.IsNullOrEmpty(constantList[5]) ? "0" : constantList[5]));
            // decimal.Round uses banker's rounding by default, so 0.1234565 to 6 places gives
            // 0.123456, while 0.1234575 gives 0.123458.
            result.MoistureConstantE = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[6]) ? "0" : constantList[6]), 6);
            result.MoistureConstantF = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[7]) ? "0" : constantList[7]), 5);
            // From here to C12 the pattern repeats: A and B are rounded to 5 places, C to 6, at
            // consecutive field positions.
            result.A1 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[8]) ? "0" : constantList[8]), 5);
            result.B1 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[9]) ? "0" : constantList[9]), 5);
            result.C1 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[10]) ? "0" : constantList[10]), 6);
            result.A2 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[11]) ? "0" : constantList[11]), 5);
            result.B2 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[12]) ? "0" : constantList[12]), 5);
            result.C2 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[13]) ? "0" : constantList[13]), 6);
            result.A3 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[14]) ? "0" : constantList[14]), 5);
            result.B3 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[15]) ? "0" : constantList[15]), 5);
            result.C3 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[16]) ? "0" : constantList[16]), 6);
            result.A4 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[17]) ? "0" : constantList[17]), 5);
            result.B4 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[18]) ? "0" : constantList[18]), 5);
            result.C4 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[19]) ? "0" : constantList[19]), 6);
            result.A5 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[20]) ? "0" : constantList[20]), 5);
            result.B5 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[21]) ? "0" : constantList[21]), 5);
            result.C5 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[22]) ? "0" : constantList[22]), 6);
            result.A6 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[23]) ? "0" : constantList[23]), 5);
            result.B6 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[24]) ? "0" : constantList[24]), 5);
            result.C6 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[25]) ? "0" : constantList[25]), 6);
            result.A7 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[26]) ? "0" : constantList[26]), 5);
            result.B7 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[27]) ? "0" : constantList[27]), 5);
            result.C7 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[28]) ? "0" : constantList[28]), 6);
            result.A8 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[29]) ? "0" : constantList[29]), 5);
            result.B8 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[30]) ? "0" : constantList[30]), 5);
            result.C8 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[31]) ? "0" : constantList[31]), 6);
            result.A9 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[32]) ? "0" : constantList[32]), 5);
            result.B9 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[33]) ? "0" : constantList[33]), 5);
            result.C9 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[34]) ? "0" : constantList[34]), 6);
            result.A10 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[35]) ? "0" : constantList[35]), 5);
            result.B10 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[36]) ? "0" : constantList[36]), 5);
            result.C10 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[37]) ? "0" : constantList[37]), 6);
            result.A11 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[38]) ? "0" : constantList[38]), 5);
            result.B11 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[39]) ? "0" : constantList[39]), 5);
            result.C11 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[40]) ? "0" : constantList[40]), 6);
            result.A12 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[41]) ? "0" : constantList[41]), 5);
            result.B12 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[42]) ? "0" : constantList[42]), 5);
            result.C12 = decimal.Round(Convert.ToDecimal(string.IsNullOrEmpty(constantList[43]) ? "0" : constantList[43]), 6);
            // Unlike the sets above, these values go through no decimal.Round, so "0.1234567" is
            // stored with all seven places.
            result.ThinLayerA1 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[44]) ? "0" : constantList[44]);
            result.ThinLayerB1 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[45]) ? "0" : constantList[45]);
            result.ThinLayerC1 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[46]) ? "0" : constantList[46]);
            result.ThinLayerA2 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[47]) ? "0" : constantList[47]);
            result.ThinLayerB2 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[48]) ? "0" : constantList[48]);
            result.ThinLayerC2 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[49]) ? "0" : constantList[49]);
            result.ThinLayerP1 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[50]) ? "0" : constantList[50]);
            result.ThinLayerQ1 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[51]) ? "0" : constantList[51]);
            result.ThinLayerR1 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[52]) ? "0" : constantList[52]);
            result.ThinLayerP2 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[53]) ? "0" : constantList[53]);
            result.ThinLayerQ2 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[54]) ? "0" : constantList[54]);
            // In the last field, text that fails an invariant-culture number parse, such as "n/a",
            // becomes "0" instead of throwing. Text that passes is parsed again with the same
            // style and culture by Convert.ToDecimal.
            result.ThinLayerR2 = Convert.ToDecimal(string.IsNullOrEmpty(constantList[55]) ? "0" : (decimal.TryParse(constantList[55], NumberStyles.Number, CultureInfo.InvariantCulture, out _) ? constantList[55] : "0"));

            return result;

        }

        // A comma-separated line can't hold a decimal comma: ConvertToPlusloaderCalibration reads its numbers and dates
        // through this Convert, in the invariant culture, in place of System.Convert, which follows the server's culture.
        private static class Convert
        {
            /// <summary>
            /// Uses the invariant culture, so "." is the decimal separator on every server and
            /// "3.25" always reads as 3.25.
            /// </summary>
            public static decimal ToDecimal(string value)
            {
                return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Parses with invariant-culture date rules, so the result does not depend on the
            /// server's regional settings.
            /// </summary>
            public static DateTime ToDateTime(string value)
            {
                return System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Converting from decimal needs no culture, so this forwards directly; it rounds to
            /// the nearest integer with halves going to even.
            /// </summary>
            public static int ToInt32(decimal value)
            {
                return System.Convert.ToInt32(value);
            }
        }

    }
}
