// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.Converter, part of the AutoCAD
// stand-in in stubs/. It is not Autodesk's code: it is written from the plug-in's
// callers and from how AutoCAD documents the formatting of distances (the rtos and
// distof functions, the LUNITS/LUPREC/DIMZIN system variables).
//
// Values are in drawing units; the feet/inch formats treat one drawing unit as one inch.
// The drawing settings (DIMZIN, LUNITS) are read from HostApplicationServices.WorkingDatabase;
// with no working database DIMZIN 0 and LUNITS 2 (Decimal) are used.

using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Linear unit formats, numbered like the LUNITS system variable.</summary>
    public enum DistanceUnitFormat
    {
        /// <summary>The drawing's LUNITS setting.</summary>
        Current = -1,
        /// <summary>1.55E+01</summary>
        Scientific = 1,
        /// <summary>15.50</summary>
        Decimal = 2,
        /// <summary>1'-3.50" (feet and decimal inches)</summary>
        Engineering = 3,
        /// <summary>1'-3 1/2" (feet and fractional inches)</summary>
        Architectural = 4,
        /// <summary>15 1/2 (fractional inches, no feet, no inch mark)</summary>
        Fractional = 5,
        /// <summary>In this stand-in: feet and fractional inches, formatted and parsed exactly like Architectural.</summary>
        Imperial = 6
    }

    /// <summary>Converts distances to and from text the way AutoCAD displays them.</summary>
    public static class Converter
    {
        private const int MaxPrecision = 8; // LUPREC range is 0..8; 8 means 1/256 for fractions

        // [sign] [feet' [-]] [inches as decimal, "W N/D" or "N/D"] ["]
        private static readonly Regex FeetInches = new Regex(
            @"^(?<sign>[+-])?\s*(?:(?<ft>\d+(?:\.\d*)?|\.\d+)'\s*(?<dash>-)?\s*)?" +
            @"(?:(?:(?<w>\d+)\s+)?(?<n>\d+)/(?<d>\d+)|(?<in>\d+(?:\.\d*)?|\.\d+))?\s*(?<q>"")?$",
            RegexOptions.CultureInvariant);

        /// <summary>Formats <paramref name="value"/> (drawing units) in the given format.</summary>
        /// <param name="precision">Decimal places, or for fractions the power of two of the denominator; clamped to 0..8.</param>
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                throw new ArgumentException("The distance is not a finite number.", "value");
            int prec = Math.Max(0, Math.Min(MaxPrecision, precision));
            int dimzin;
            DistanceUnitFormat fmt = Resolve(format, out dimzin);

            switch (fmt)
            {
                case DistanceUnitFormat.Scientific:
                    string pattern = (prec == 0 ? "0" : "0." + new string('0', prec)) + "E+00";
                    return WithSign(value, Math.Abs(value).ToString(pattern, CultureInfo.InvariantCulture));
                case DistanceUnitFormat.Decimal:
                    string s = Math.Abs(value).ToString("F" + prec, CultureInfo.InvariantCulture);
                    if ((dimzin & 8) != 0 && s.IndexOf('.') >= 0)
                        s = s.TrimEnd('0').TrimEnd('.');
                    if ((dimzin & 4) != 0 && s.StartsWith("0.", StringComparison.Ordinal))
                        s = s.Substring(1);
                    return WithSign(value, s);
                case DistanceUnitFormat.Engineering:
                    return FeetAndInches(value, Math.Pow(10, prec), prec, false, dimzin);
                case DistanceUnitFormat.Fractional:
                    double units = Math.Round(Math.Abs(value) * (1 << prec), MidpointRounding.AwayFromZero);
                    return WithSign(value, FractionText(units, 1 << prec, false));
                default: // Architectural, Imperial
                    return FeetAndInches(value, 1 << prec, prec, true, dimzin);
            }
        }

        /// <summary>Parses a distance written in the given format (or as a plain number) to drawing units.</summary>
        public static double StringToDistance(string value, DistanceUnitFormat format)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            string text = value.Trim();
            if (text.Length == 0)
                throw new FormatException("The distance is empty.");
            int dimzin;
            DistanceUnitFormat fmt = Resolve(format, out dimzin);

            double plain;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out plain)
                && !double.IsNaN(plain) && !double.IsInfinity(plain))
                return plain;
            if (fmt == DistanceUnitFormat.Scientific || fmt == DistanceUnitFormat.Decimal)
                throw new FormatException("'" + value + "' is not a number.");

            Match m = FeetInches.Match(text);
            bool hasFeet = m.Success && m.Groups["ft"].Success;
            bool hasInches = m.Success && (m.Groups["in"].Success || m.Groups["n"].Success);
            if (!m.Success || (!hasFeet && !hasInches)
                || ((m.Groups["dash"].Success || m.Groups["q"].Success) && !hasInches))
                throw new FormatException("'" + value + "' is not a distance in feet and inches.");

            double inches = 0;
            if (hasFeet)
                inches = 12 * ParseNumber(m.Groups["ft"].Value);
            if (m.Groups["in"].Success)
                inches += ParseNumber(m.Groups["in"].Value);
            else if (hasInches)
            {
                double den = ParseNumber(m.Groups["d"].Value);
                if (den == 0)
                    throw new FormatException("'" + value + "' has a zero denominator.");
                if (m.Groups["w"].Success)
                    inches += ParseNumber(m.Groups["w"].Value);
                inches += ParseNumber(m.Groups["n"].Value) / den;
            }
            return m.Groups["sign"].Value == "-" ? -inches : inches;
        }

        // Replaces Current by the drawing's LUNITS and reads DIMZIN.
        private static DistanceUnitFormat Resolve(DistanceUnitFormat format, out int dimzin)
        {
            var db = HostApplicationServices.WorkingDatabase;
            dimzin = db == null ? 0 : db.Dimzin;
            if (format == DistanceUnitFormat.Current)
            {
                int lunits = db == null ? 2 : db.Lunits;
                return lunits >= 1 && lunits <= 5 ? (DistanceUnitFormat)lunits : DistanceUnitFormat.Decimal;
            }
            if (format < DistanceUnitFormat.Scientific || format > DistanceUnitFormat.Imperial)
                throw new ArgumentException("Unknown distance unit format " + (int)format + ".", "format");
            return format;
        }

        // Rounds |value| to 1/scale inch, splits it into feet and inches and applies the DIMZIN zero rules.
        private static string FeetAndInches(double value, double scale, int prec, bool fractional, int dimzin)
        {
            double units = Math.Round(Math.Abs(value) * scale, MidpointRounding.AwayFromZero);
            double feet = Math.Floor(units / (12 * scale));
            double rest = units - feet * 12 * scale; // inches, in 1/scale steps

            bool showFeet, showInches;
            switch (dimzin & 3)
            {
                case 1: showFeet = true; showInches = true; break;
                case 2: showFeet = true; showInches = rest != 0; break;
                case 3: showFeet = feet != 0; showInches = true; break;
                default: showFeet = feet != 0; showInches = rest != 0; break;
            }
            if (!showFeet && !showInches)
                showInches = true;

            string text = showFeet ? feet.ToString("0", CultureInfo.InvariantCulture) + "'" : "";
            if (showFeet && showInches)
                text += "-";
            if (showInches)
            {
                text += fractional
                    ? FractionText(rest, (int)scale, showFeet)
                    : (rest / scale).ToString("F" + prec, CultureInfo.InvariantCulture);
                text += "\"";
            }
            return WithSign(value, text);
        }

        // Writes units/den as "W", "W N/D" or "N/D" (or "0 N/D" when keepZeroWhole).
        private static string FractionText(double units, int den, bool keepZeroWhole)
        {
            double whole = Math.Floor(units / den);
            int num = (int)(units - whole * den);
            string wholeText = whole.ToString("0", CultureInfo.InvariantCulture);
            if (num == 0)
                return wholeText;
            int g = Gcd(num, den);
            string frac = (num / g).ToString(CultureInfo.InvariantCulture) + "/" + (den / g).ToString(CultureInfo.InvariantCulture);
            return whole == 0 && !keepZeroWhole ? frac : wholeText + " " + frac;
        }

        // Puts a '-' before the text of a negative value, unless the text shows zero.
        private static string WithSign(double value, string text)
        {
            bool nonZero = false;
            foreach (char c in text)
            {
                if (c == 'E')
                    break;
                if (c >= '1' && c <= '9')
                    nonZero = true;
            }
            return value < 0 && nonZero ? "-" + text : text;
        }

        private static double ParseNumber(string s)
        {
            return double.Parse(s, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }

        private static int Gcd(int a, int b)
        {
            while (b != 0)
            {
                int t = a % b;
                a = b;
                b = t;
            }
            return a;
        }
    }
}
