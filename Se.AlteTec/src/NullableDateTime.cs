using System;
using System.Xml.Serialization;
using System.Globalization;

namespace Se.AlteTec {
	/// <summary>
	/// A Nullable DateTime class.
	/// use IsNull to check if contained DateTime value is valid
	/// </summary>
	public class NullableDateTime : IFormattable {
        /// <summary>
        /// The flag, not the stored DateTime, decides emptiness; _dateTime keeps its last value
        /// after the object becomes null.
        /// </summary>
        bool _isNull = false;
        DateTime _dateTime;

        #region Properties

        /// <summary>
		/// test if property Dateime contains a valid DateTime value
		/// </summary>
		[XmlIgnore]
        public bool IsNull {
            get { return this._isNull; }
        }

		/// <summary>
		/// the actual DateTime value. will throw an exception if IsNull is true
		/// </summary>
		[XmlIgnore]
        public DateTime DateTime {
            get {
				// Callers must check IsNull first; reading an empty instance throws instead of
				// returning DateTime.MinValue.
				if (this.IsNull) throw new ApplicationException("The Nullable DateTime object is null, can't retrieve DateTime property");
				return _dateTime;
			}
            set {
                this._dateTime = value;
                // Any assignment through this setter makes the instance non-null, including
                // DateTime.MinValue.
                this._isNull = false;
            }
        }
		/// <summary>
		/// set or retrieve DateTime value 
		/// null or integer.minValue for NullableDateTime.IsNull true
		/// DateTime or valid string dateformat will be set as valid
		/// </summary>
		public object Value {
            get {
                if (this.IsNull) {
                    return null;
                }
                return this.DateTime;
            }
            set {
				// Reset first so that null, an int or any other unsupported type leaves the
				// instance empty rather than keeping the previous date.
				_isNull=true;
                if (value is DateTime) {
                    // The return keeps the string branch from running; the DateTime setter has
                    // already cleared _isNull.
                    this.DateTime = (DateTime)value;
					return;
                }
                if (value is string) {
                    try {
                        // Parses with the current culture, so "01/02/2020" can give different
                        // dates on different machines.
                        this.DateTime = DateTime.Parse((string)value);
                    } catch (Exception) {
                        // A failed parse leaves the instance empty instead of throwing.
                        this._isNull = true;
                    }
                }
            }
        }

        /// <summary>
        /// returns an instance of Nullable DateTime containing current DateTime
        /// </summary>
		public static NullableDateTime Now {
			get { return new NullableDateTime(System.DateTime.Now); }
		}
        #endregion

		#region Constructor / Destructor
		/// <summary>
		/// create a null instance of NullableDateTime
		/// </summary>
		public NullableDateTime() {
            // Goes through the Value setter, which sets _isNull to true for null.
            this.Value = null;
        }

		/// <summary>
		/// create an instance of NullableDateTime containing dateTime value
		/// </summary>
		/// <param name="dateTime">valid DateTime to create instance with</param>
		public NullableDateTime(DateTime dateTime) {
            this.Value = dateTime;
        }

		/// <summary>
		/// create an instance of NullableDateTime containing date value
		/// </summary>
		/// <param name="date">string containing a valid date representation</param>
		public NullableDateTime(string date) {
            this.Value = date;
        }

		/// <summary>
		/// create an instance of NullableDateTime containing date value
		/// </summary>
		/// <param name="nullableDateTime">NullableDateTime to copy over</param>
		public NullableDateTime(NullableDateTime nullableDateTime) {
            // Copies the fields directly so that an empty source yields an empty copy without
            // calling the throwing DateTime getter.
            this._isNull = nullableDateTime._isNull;
            this._dateTime = nullableDateTime._dateTime;
        }

		/// <summary>
		/// create an instance of NullableDateTime containing DateTime Value
		/// </summary>
		/// <param name="date">object contained valid DateTime or valid date as String</param>
		public NullableDateTime(object date) {
            // Same rules as Value: DateTime or a parsable string gives a date, anything else gives
            // an empty instance.
            this.Value = date;
        }
        #endregion

        #region ToString

		/// <summary>
		/// returns Empty string if IsNull is true. otherwise returns ToString output from contained DateTime
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
            if (this.IsNull) {
                return String.Empty;
            }
            return this.DateTime.ToString();
        }

		/// <summary>
		/// Equivalent to calling ToString(fmt, DateTimeFormatInfo.InvariantInfo)
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public string ToString(string format) {
            // Uses the invariant culture, unlike the parameterless ToString, which uses the
            // current culture.
            return this.ToString(format, DateTimeFormatInfo.InvariantInfo);
        }

		/// <summary>
		/// Returns a String representation of this object, formatted according to the given format 
		/// specifier and format provider.
		/// </summary>
		/// <param name="format">A standard or custom date string format, see DateTime.ToString documentation for details</param>
		/// <param name="provider">An IFormatProvider instance to use when formatting the value</param>
		/// <returns>Empty string if IsNull is true. Otherwise the formatted value according to the given format and format provider</returns>
		public string ToString(string format, IFormatProvider provider) {
            if (this.IsNull) {
				return "";
			}
            return this.DateTime.ToString(format, provider);
        }

        #endregion

        #region Helper / Static

		/// <summary>
		/// Helper function to parse value or format values in string representation
		/// </summary>
		/// <param name="val">value to parse an instance from</param>
		/// <returns>a new instance of NullableDateTime parsed from value</returns>
		public static NullableDateTime Parse(object val) {
            return new NullableDateTime(val);
        }

		/// <summary>
		/// Overloaded method
		/// Parse a string and create an instance of NullableDateTime with the parsed output
		/// </summary>
		/// <param name="val">string containing valid string representation of timespan or date</param>
		/// <param name="format">format to use when parsing string. See DateTime.ParseExact for details</param>
		/// <param name="formatProvider">an instance of IFormatProvider to use for parsing</param>
		/// <returns>NullableDateTime</returns>
		public static NullableDateTime Parse(string val, string format, IFormatProvider formatProvider) {
            // Null, empty or whitespace-only input gives an empty instance, but any other
            // unparsable text makes ParseExact throw.
            if (val == null || val.Trim().Length == 0) {
                return new NullableDateTime();
            }
            return new NullableDateTime(DateTime.ParseExact(val, format, formatProvider));
        }
        #endregion

    }
}
