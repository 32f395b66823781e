/*
 * Holds one scaling definition that is read from and written back to a text statement. The
 * statement carries a channel name with an optional factor and units, a scale type, a raw min/max
 * range, In/Out calibration points and, for the divide types, constants A and B. Parse fills the
 * fields from the base tokens, and ToString writes them back in the same token order. Scale and
 * BackScale interpolate through the calibration table and then apply the factor. GetSlopeOffset
 * detects the raw sign coding and fits a line; SetSlopeOffset rebuilds the table from a line using
 * that detected coding, so it depends on a prior GetSlopeOffset. Rescale converts to another unit
 * and picks a power-of-ten factor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ValviDor.Framework.UnitsOfMeasure;

namespace ValviDor.Framework.DataPro {
	[Serializable]
	public class ScalingItem : BaseItem, ICloneable {
		/// <summary>
		/// Statement keyword: IsStatement matches it as a prefix, IsKeyword matches it exactly, and
		/// ToString writes it as the first token.
		/// </summary>
		private static String _keyword = "SCALING";

		public enum ScalingType 
		{ 
			NoScale, 
			AXPlusB, 
			ABDivX, 
			ADivX 
		}

		public enum SignType 
		{ 
			Unsigned, 
			Signed, 
			SignBit 
		}

		/// <summary>
		/// Text forms of the scale types. StringToScalingType matches them without regard to case,
		/// and ScalingTypeToString writes them back.
		/// </summary>
		System.String _axplusb = "AX+B";

		System.String _abdivx = "AB/X";

		System.String _adivx = "A/X";

		System.String _noscale = "NO_SCALING";

		System.String _cname;
		//analog channel name

		ScalingType _type;
		//scale type

		double _factor;
		//for axplusb

		int _min;
		//min value for range

		int _max;
		//max value for range
		
		//fixed pair A and B for CASE
		int _factorA;
		//constant factor A for scale ABDivX
		//constant factor B for scale ABDivX

		int _factorB;

		/// <summary>
		/// Calibration pairs of raw input (In) and raw output (Out). The field is null until Parse,
		/// Copy or SetSlopeOffset fills it. The lookup methods use the points in array order.
		/// </summary>
		public CalibPoint[] _calib;

		UnitsOfMeasure.Units _units;

		/// <summary>
		/// Set by Parse when the minimum is negative. It selects the 32767 rather than the 65535
		/// limit in AdjustFactor and adds a leading '-' to the picture format.
		/// </summary>
		bool _signed;

		/// <summary>
		/// Resolver that Parse tries for calibration tokens that fail to parse as numbers. Copy and
		/// Clone share the same delegate.
		/// </summary>
		private GetVariable _getVar;
		#region Constructor
		/// <summary>
		/// Chaining to the default constructor sets every default before the resolver is stored.
		/// </summary>
		public ScalingItem(GetVariable getVar)
			: this()
		{
			_getVar = getVar;
		}

		public ScalingItem() {
			_type = ScalingType.NoScale;
			_min = _max = 0;
			_calib = null;
			_getVar = null;
			_units = new Units(UnitType.UserDefined);
			_factor = 1.0F;
			_signed = false;

			OutOfRange = false;
			InputSignType = SignType.Unsigned;
			Complex = false;
			ValueBitCount = 0;
		}


		/// <summary>
		/// Goes straight to Copy without the default constructor. When src is not a ScalingItem,
		/// only the base part is copied.
		/// </summary>
		public ScalingItem(BaseItem src) {
			this.Copy(src);
		}

		/// <summary>
		/// The calibration array and the Units object are duplicated so this item can be edited on
		/// its own, while the resolver delegate is shared.
		/// </summary>
		override public void Copy(BaseItem src) {
			base.Copy(src);
			if (src is ScalingItem) {
				ScalingItem s = src as ScalingItem;
				_type = s._type;
				_min = s._min;
				_max = s._max;

				if (s._calib != null)
				{
					_calib = new CalibPoint[s._calib.Length];
					Array.Copy(s._calib, _calib, s._calib.Length);
				}
				else
				{
					_calib = null;
				}

				_factorA = s._factorA;
				_factorB = s._factorB;
				_units = new Units(s._units);
				_factor = s._factor;
				_cname = s._cname;
				_getVar = s._getVar;
				_signed = s._signed;

				OutOfRange = s.OutOfRange;
				InputSignType = s.InputSignType;
				Complex = s.Complex;
				ValueBitCount = s.ValueBitCount;
			}
		}

		#endregion
		

		#region Properties
		public String ChannelName {
			get {
				return _cname;
			}
            set
            {
                _cname = value;
            }
		}

		public Int32 Maximum {
			get {
				return _max;
			}
			set { _max = value; }
		}

		public Int32 Minimum {
			get {
				return _min;
			}
            set {
                _min = value;
            }
		}

		public double Factor {
			get {
				return _factor;
			} 
			set {
				_factor = value;
			}
		}

		/// <summary>
		/// Engineering maximum is the raw maximum times the factor. The setter divides by the
		/// factor and rounds with Convert.ToInt32, which rounds halves to even: with factor 0.1,
		/// setting 12.25 gives 122.5, which stores 122.
		/// </summary>
		public double MaxOutValue {
			get {
				return _max * _factor;
			}
			set {
				_max = Convert.ToInt32(value/_factor);
			}
		}

		public double MinOutValue {
			get {
				return _min * _factor;
			}
			set {
				_min = Convert.ToInt32(value/_factor);
			}
		}

		public Units Units {
			get {
				return _units;
			} 
		}

		public ScalingType ScaleType {
			get {
				return _type;
			} 
			set {
				_type = value;
			}
		}

		/// <summary>
		/// Set by GetSlopeOffset when points were dropped as out of range. SetSlopeOffset reads it
		/// to decide whether to add flat clamp segments at the ends of the table.
		/// </summary>
		public bool OutOfRange{get;set;}

		/// <summary>
		/// Raw input coding chosen by DetectSignType. Both slope methods branch on it.
		/// </summary>
		public SignType InputSignType{get;set;}

		/// <summary>
		/// True when the last regression in GetSlopeOffset failed.
		/// </summary>
		public bool Complex{get;set;}

		/// <summary>
		/// Number of magnitude bits below the sign bit in the SignBit coding. DetectSignType sets
		/// it.
		/// </summary>
		public byte ValueBitCount{get;set;}

		#endregion

		#region Scale method

		/// <summary>
		/// Copies the table into x and y, leaving out points whose nonzero output is an all-nines
		/// value, as OutOfRangeValue defines it, that lies outside [min, max]. It then trims
		/// repeated end values and returns whether anything was removed.
		/// </summary>
		private Boolean RemoveOutOfRangeValues(ref Double[] x, ref Double[] y)
		{
			Boolean isOutOfRange = false;

			List<Double> xValues = new List<Double>();
			List<Double> yValues = new List<Double>();

			// Remove any values out of the range [Minimum, Maximum]
			for (int i = 0; i < _calib.Length; i++)
			{
				if(_calib[i].Out.Value != 0 && _calib[i].Out.Value == OutOfRangeValue(_calib[i].Out.Value))
				{
					if(_calib[i].Out.Value < _min || _calib[i].Out.Value > _max)
					{
						isOutOfRange = true;
						continue;
					}
				}

				xValues.Add((Double)_calib[i].In.Value);
				yValues.Add((Double)_calib[i].Out.Value);
			}

			// Runs only when the minimum or the maximum occurs more than once among the kept
			// outputs.
			if(yValues.FindAll( delegate(Double n) 
													{ 
														return n == _min; 
													} ).Count > 1 ||
			   yValues.FindAll( delegate(Double n) 
													{ 
														return n == _max; 
													} ).Count > 1)
			{
				// Scans from the end and drops each nonzero output that equals exactly one of min
				// and max, stopping at two points. Example: y = [0, 100, 100, 50] with min 0 and
				// max 100 loses both 100s and leaves [0, 50]. When min equals max, nothing
				// matches.
				for (int i = yValues.Count - 1; i >= 0 && yValues.Count > 2; i--)
				{
					Boolean isMinOrMax =  (yValues[i] == _min) != (yValues[i] == _max);

					if (yValues[i] != 0.0 && isMinOrMax)
					{
						yValues.RemoveAt(i);
						xValues.RemoveAt(i);
						isOutOfRange = true;
					}
				}
			}

			x = xValues.ToArray();
			y = yValues.ToArray();

			return isOutOfRange;
		}

		/// <summary>
		/// Returns the all-nines number with the sign and digit count of val, capped at ±9999. 37
		/// gives 99, -450 gives -999 and 123456 gives 9999. For 0 the logarithm is minus infinity,
		/// the power is 0, and the sign multiplier makes the result 0.
		/// </summary>
		private Int32 OutOfRangeValue(Int32 val)
		{
            Int32 value = Math.Sign(val) * (Int32)(Math.Pow(10.0F, Math.Truncate(Math.Log10(Math.Abs(val))) + 1.0F) - 1.0F);

            if (value < -9999)
            {
                value = -9999;
            }
            else if (value > 9999)
            {
                value = 9999;
            }

            return value;
		}

		/// <summary>
		/// Needs at least four points, otherwise the coding is Unsigned. It looks at the point
		/// whose input equals the sign bit 2^(bitCount-1). If that point has successors and they
		/// are all zero or negative, the coding is SignBit. Otherwise, if the sign-bit output and
		/// all later outputs are negative, the coding is Signed. A sign-bit point that is last in
		/// the table matches neither case.
		/// </summary>
		private void DetectSignType(Double[]X, Double[]Y,Byte bitCount) 
		{
			if(X.Length < 4)
			{
				InputSignType = SignType.Unsigned;
				return;
			}

			int signBit = 1 << (bitCount-1);

			int signIndex = 0;

            Double maxOut = Y.Max();

            Int32 index = Array.FindIndex(X, n => n == signBit);

			if(index > -1) 
			{
				// A zero output at the sign bit means "negative zero", as sign-magnitude coding
				// has.
				if(Y[index] == 0.0)
				{

					Boolean zeroToMax = false;

					for(int i=index + 1;i<X.Length;i++) 
					{
						zeroToMax = true;

						if(Y[i] != 0.0 && Math.Sign(Y[i]) != -1) 
						{
							zeroToMax = false;
							break;
						}
					}

					if(zeroToMax) 
					{
						InputSignType = SignType.SignBit;

                        // A plain four-point table, or one whose largest output appears only once,
                        // has no repeated copies below the sign bit to count the value bits from.
                        if (X.Length == 4 || Array.IndexOf(Y, maxOut) == Array.LastIndexOf(Y, maxOut))
                        {
                            ValueBitCount = Convert.ToByte(bitCount - 1);

                            return;
                        }


						// Find the signIndex count
						int a = Array.FindIndex(Y, 0,delegate (Double n){ return n == maxOut; });
						int b = Array.FindIndex(Y, a + 1, delegate(Double n) { return n == maxOut; });
						
						if(a != b)
						{
							// The first two inputs that share the largest output are ANDed, and
							// the loop counts the bit length of the result. For 63 & 2111 = 63,
							// the shifts give 31, 15, 7, 3, 1, 0, so ValueBitCount is 6. A result
							// of 0 still counts as 1, because the loop always runs at least once.
							int temp = ((ushort)(X[a])) & ((ushort)(X[b]));
						
							signIndex = 0;
						
							do
							{
								temp >>= 1;
								signIndex++;
							}while(temp != 0);
						
							ValueBitCount = Convert.ToByte(signIndex);

                            return;
						}
					}
				}
				// The SignBit case can fall through to here when its checks fail.
				if(Math.Sign(Y[index]) == (-1))
				{
					Boolean isSigned = false;

					for(int i=index+1;i<X.Length;i++) 
					{
						isSigned = true;

						if(Math.Sign(Y[i]) != (-1)) 
						{
							isSigned = false;
							break;
						}
					}

					if(isSigned) 
					{
						InputSignType = SignType.Signed;

						return;
					}
				}
			}

			InputSignType = SignType.Unsigned;
		}

		/// <summary>
		/// Returns Slope and Offset taking into consideration input type and signbits
		/// And performs regression to approximate the line.
		/// </summary>
		/// <param name="slope"></param>
		/// <param name="offset"></param>
		/// <param name="bitCount">The number of significant input bits.</param>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		/// <returns>Success flag</returns>
		public Boolean GetSlopeOffset(out Double slope, out Double offset, byte bitCount, out Double[] X, out Double[] Y)
		{
			// These defaults are what a table with fewer than two points returns, with X and Y
			// left null.
			offset = 0.0D;
			slope = 1.0D;
			X = Y = null;

			// Only AX+B tables can be fitted.
			if (_type != ScalingType.AXPlusB)
			{
				throw new NotSupportedException();	
			}

			if (_calib == null || _calib.Length < 2) // nothing to do!
				return true;

			// Sign detection sees the full table. Out-of-range removal runs after it and sets
			// OutOfRange, so both results are ready before the coding transform below.
			X = new Double[_calib.Length];
			Y = new Double[_calib.Length];

			for (int l = 0; l < _calib.Length; l++)
			{
				X[l] = (Double)_calib[l].In.Value;
				Y[l] = (Double)_calib[l].Out.Value;
			}

			// Perform sign type detection
			DetectSignType(X, Y, bitCount);

			// Remove outofrange values
			OutOfRange = RemoveOutOfRangeValues(ref X, ref Y);
			
			// Create X and Y arrays
			List<Double> x1 = new List<double>(X);
			List<Double> y1 = new List<double>(Y);

			// Two's-complement coding. The all-ones code is dropped, and codes at or above the
			// sign bit are mapped to negatives. With bitCount 12, 4000 becomes -2048 + (4000 &
			// 2047) = -96.
			if(InputSignType == SignType.Signed) 
			{
				// I think compressor is storing signbits in the high order 
				// portion of the int16
				int signBit = 1 << (bitCount - 1);
				
				int mask = signBit - 1;
				
				for (int i = (x1.Count - 1); i >= 0; i--)
				{
					if(x1[i] == ((1 << bitCount) - 1))
					{
						x1.RemoveAt(i);
						y1.RemoveAt(i);						
					}
					else if(x1[i] >= signBit) 
					{
						x1[i] = -1 * signBit + (((int)x1[i]) & mask);
					}
				}

				X = x1.ToArray();
				Y = y1.ToArray();
			}
			else if(InputSignType == SignType.SignBit)
			{
				// I think compressor is storing signbits in the low order 
				// portion of the int16
				int valBitsMask = (1 << ValueBitCount) - 1;
				// Sign-magnitude coding. Only code 0, the full positive magnitude and the sign bit
				// plus full magnitude are kept, and the last maps to -magnitude. With bitCount 12
				// and ValueBitCount 6, the kept codes are 0, 63 and 2111, and 2111 becomes -63.
				int signBit = (1 << (bitCount-1)) + valBitsMask;

				for (int i = (x1.Count - 1); i >= 0; i--)
				{
					if(x1[i] != 0 && x1[i] != valBitsMask && x1[i] != signBit)
					{
						x1.RemoveAt(i);
						y1.RemoveAt(i);						
					}
					else if(x1[i] == signBit) 
					{
						x1[i] = -1 * valBitsMask;
					}
				}

				X = x1.ToArray();
				Y = y1.ToArray();
			}

			// Outputs are multiplied by the factor so slope and offset come out in engineering
			// units. SetSlopeOffset divides the factor back out.
			for (int i = 0; i < Y.Length; i++)
			{
				Y[i] *= _factor;
			}

			Complex = !LinearEquation.Regression(X, Y, X.Length, ref slope, ref offset);
			return !Complex;
		}

		/// <summary>
		/// This method regenerates the the calibration tables to match the new slope and offset
		/// taking into consideration input type and signbits.
		/// </summary>
		/// <param name="slope"></param>
		/// <param name="offset"></param>
		/// <param name="bitCount">The number of significant input bits.</param>
		public void SetSlopeOffset(Double slope, Double offset, byte bitCount) 
		{
			if(_type != ScalingType.AXPlusB)
			{
				throw new NotSupportedException();	
			}

			// Brings the line back to raw output units to match _min, _max and the stored table.
			slope = slope/((Double)_factor);
			offset = offset/((Double)_factor);

			// New equation for regressed slope and offset
			LinearEquation le = new LinearEquation(slope, offset);

			List<Int32> xList = new List<Int32>();
			List<Int32> yList = new List<Int32>();

			Range<Int32> range;

		
			range = new Range<int>();
			
			// Raw inputs at which the line reaches the current min and max. y1 and y2 are the
			// all-nines clamp outputs for those two ends.
			range.Min = (Int32)Math.Round(le.GetX(_min));

			range.Max = (Int32)Math.Round(le.GetX(_max));

			Int32 y1 = OutOfRangeValue((Int32)le.GetY(range.Min));
			Int32 y2 = OutOfRangeValue((Int32)le.GetY(range.Max));

			// Unsigned codes run from 0 to 2^bitCount-1. Min and max are narrowed to what the line
			// yields at the code ends, and range.Max is capped at 65535. For a line y = 0.5x - 10
			// with bitCount 10 and range 0..400, range becomes 20..820, y1 = 0 and y2 = 999.
			if(InputSignType == SignType.Unsigned) 
			{
				Range<Int32> bitCountRange = new Range<int>(0, (1 << bitCount) - 1);

				Int32 value = (Int32)Math.Round(le.GetY(bitCountRange.Min));
				
				_min = Math.Max(_min, value);

				value = (Int32)Math.Round(le.GetY(bitCountRange.Max));
				
				_max = Math.Min(_max, value);

				range.Min = Math.Max((Int32)Math.Round(le.GetX(_min)), 0);
			
				range.Max = Math.Min((Int32)Math.Round(le.GetX(_max)), (1 << 16) - 1);

				y1 = OutOfRangeValue((Int32)le.GetY(range.Min));

				y2 = OutOfRangeValue((Int32)le.GetY(range.Max));

                // With OutOfRange set, the example above gives the table (0,0), (19,0), (20,0),
                // (820,400), (821,999), (1023,999). Without it, the low end gets the line's own
                // value at code 0.
                if (bitCountRange.Min < range.Min)
                {
                    if (this.OutOfRange)
                    {
                        xList.Add(bitCountRange.Min);

                        yList.Add(y1);

                        if (range.Min - 1 > bitCountRange.Min)
                        {
                            xList.Add(range.Min - 1);

                            yList.Add(y1);
                        }
                    }
                    else
                    {
                        xList.Add(bitCountRange.Min);

                        yList.Add((Int32)Math.Round(le.GetY(bitCountRange.Min)));
                    }
                }

				xList.Add(range.Min);

				yList.Add((Int32)Math.Round(le.GetY(range.Min)));

				xList.Add(range.Max);

				yList.Add((Int32)Math.Round(le.GetY(range.Max)));

				if (this.OutOfRange && bitCountRange.Max > range.Max)
				{
					if(range.Max + 1 < bitCountRange.Max) 
					{
						xList.Add(range.Max + 1);
						
						yList.Add(y2);
					}

					xList.Add(bitCountRange.Max);
					
					yList.Add(y2);
				}
			}
			else if(InputSignType == SignType.Signed) 
			{
				// Signed range is -2^(b-1)..2^(b-1)-1, and negative inputs are stored with 2^b
				// added. With b = 12, -1 is stored as 4095 and -2048 as 2048.
				Range<Int32> bitCountRange = new Range<Int32>(-1 * (1 << (bitCount - 1)), (1 << (bitCount - 1)) - 1);
				Int32 xOffset = (1 << (bitCount));

				Int32 value = (Int32)Math.Round(le.GetY(bitCountRange.Min));

				_min = Math.Max(_min, value);

				value = (Int32)Math.Round(le.GetY(bitCountRange.Max));
				
				_max = Math.Min(_max, value);

				range.Min = Math.Max(range.Min, bitCountRange.Min);
			
				range.Max = Math.Min(range.Max, bitCountRange.Max);

				y1 = OutOfRangeValue((Int32)le.GetY(range.Min));
				y2 = OutOfRangeValue((Int32)le.GetY(range.Max));

				// Code 0 is pinned to output 0, whatever the offset is.
				xList.Add(0);
				yList.Add(0);

				xList.Add(range.Max);
				yList.Add((Int32)Math.Round(le.GetY(range.Max)));

				if(this.OutOfRange && bitCountRange.Max > range.Max) 
				{
					// The extra point after range.Max is skipped when the last output already
					// equals the clamp value.
					if((range.Max + 1 < bitCountRange.Max) && (yList[yList.Count - 1] != y2))
					{
						xList.Add(range.Max + 1);
						yList.Add(y2);
					}

					xList.Add(bitCountRange.Max);
					yList.Add(y2);
				}

				if(this.OutOfRange && bitCountRange.Min < range.Min) 
				{
					xList.Add(bitCountRange.Min + xOffset);
					yList.Add(y1);

					xList.Add(-1 + xOffset);
					yList.Add(y1);
				}
				else 
				{
					xList.Add(range.Min + xOffset);
					yList.Add((Int32)Math.Round(le.GetY(range.Min)));

					xList.Add(-1 + xOffset);

					// The output at code -1 is kept at -1 or below, so the negative half stays
					// negative.
					Int32 val = (Int32)Math.Round(le.GetY(-1));

					yList.Add(Math.Min(val, -1));
				}
			}
			else if(InputSignType == SignType.SignBit) 
			{
				// Sign-magnitude range is ±(2^ValueBitCount-1). Negatives are stored as magnitude
				// plus the sign bit (xOffset).
				Range<Int32> bitCountRange = new Range<Int32>(-1 * ((1 << ValueBitCount) - 1), (1 << ValueBitCount) - 1);
				Int32 xOffset = 1 << (bitCount-1);

				Int32 value = (Int32)Math.Round(le.GetY(bitCountRange.Min));

				_min = Math.Max(_min, value);

				value = (Int32)Math.Round(le.GetY(bitCountRange.Max));
				
				_max = Math.Min(_max, value);
				
				
				range.Min = Math.Max(range.Min, bitCountRange.Min);
			
				range.Max = Math.Min(range.Max, bitCountRange.Max);

				y1 = OutOfRangeValue((Int32)le.GetY(range.Min));
				y2 = OutOfRangeValue((Int32)le.GetY(range.Max));

				xList.Add(0);
				yList.Add(0);

				if(this.OutOfRange && bitCountRange.Max > range.Max) 
				{
					xList.Add(range.Max);
					yList.Add((Int32)Math.Round(le.GetY(range.Max)));

					if(range.Max + 1 < bitCountRange.Max) 
					{
						xList.Add(range.Max + 1);
						yList.Add(y2);
					}

					xList.Add(bitCountRange.Max);
					yList.Add(y2);
				}
				else 
				{
					xList.Add(bitCountRange.Max);
					yList.Add((Int32)Math.Round(le.GetY(bitCountRange.Max)));
				}

				// Two's compliment bits
				Int32 tempBits = (bitCount - 1) - ValueBitCount;
				// tempBits counts the bits between the magnitude and the sign bit. Each positive
				// point is repeated for every nonzero pattern j in those bits, with the same
				// output. With b = 12 and V = 6, the point 63 is also written as 127, 191 and so
				// on, 31 copies in all.
				Int32 index1;
				
				if(tempBits > 0) 
				{
					
					index1 = xList.Count;
					
					for(Int32 j = 1;j<(1 << tempBits);j++) 
					{
						for(Int32 k = 0;k<index1;k++) 
						{
							xList.Add((j << ValueBitCount) | xList[k]);
							yList.Add(yList[k]);
						}
					}
				}
				
				// index2 marks where the negative half starts, so the second copy loop repeats
				// only negative points.
				Int32 index2 = xList.Count;
				
				// The sign bit alone, "negative zero", maps to 0.
				xList.Add(1 << (bitCount-1));
				yList.Add(0);

				if(this.OutOfRange && bitCountRange.Min < range.Min) 
				{
					xList.Add(Math.Abs(range.Min) + xOffset);
					yList.Add((Int32)Math.Round(le.GetY(range.Min)));

					if(range.Min - 1 > bitCountRange.Min) 
					{
						xList.Add(Math.Abs((range.Min - 1)) + xOffset);
						yList.Add(y1);
					}

					xList.Add(Math.Abs(bitCountRange.Min) + xOffset);
					yList.Add(y1);
				}
				else 
				{
					xList.Add(Math.Abs(bitCountRange.Min) + xOffset);
					yList.Add((Int32)Math.Round(le.GetY(bitCountRange.Min)));
				}

				// Two's compliment bits

				if(tempBits > 0) 
				{
					Int32 index3 = xList.Count;
				
					for(Int32 j = 1;j<(1 << tempBits);j++) 
					{
						for(Int32 k = index2;k<index3;k++) 
						{
							xList.Add((j << ValueBitCount) | xList[k]);
							yList.Add(yList[k]);
						}
					}
				}
			}

			// The lists become the new table, which ValidatePoints then sorts, merges and splits.
			_calib = new CalibPoint[xList.Count];

			for(int i=0;i<xList.Count;i++) 
			{
				_calib[i].In.Value = xList[i];
				_calib[i].Out.Value = yList[i];
			}

			ValidatePoints();
		}
		#endregion

		#region Validate

		/// <summary>
		/// Sorts the table by input read as an unsigned 16-bit value, so an In of -1 sorts as
		/// 65535. It then merges identical neighbours and splits gaps wider than 0x7FFF with an
		/// integer midpoint from LinearEquation.
		/// </summary>
		private void ValidatePoints()
		{
			if (_calib.Length == 0) return;

			int i;
				
			int calibLength = _calib.Length; //Just sice array length is constant
				
			int tempInt = 0;
				
			int index = 0;
				
			int loop2 = calibLength - 1; //Avoid to take property of array every iteration

			//Sorting Array by Elements

			//Because we've got only
			//several items for calibration
			//some bubble sorting method perform
			//much faster then Array.Sort()

			while(index < calibLength)
			{
				// Each pass moves the largest remaining input to the end, so the next pass can
				// stop one place earlier.
				for (i = 0; i < loop2; i++)
				{
					if ((ushort)_calib[i].In.Value > (ushort)_calib[i+1].In.Value)
					{
						tempInt = _calib[i].In.Value;
						_calib[i].In.Value = _calib[i + 1].In.Value;
						_calib[i + 1].In.Value = tempInt;

						tempInt = _calib[i].Out.Value;
						_calib[i].Out.Value = _calib[i + 1].Out.Value;
						_calib[i + 1].Out.Value = tempInt;
					}
				}


				index++;
				loop2--;
			}
				
			//end sorting

			int diff = 0;

			List<CalibPoint> calibPointsList = new List<CalibPoint>(_calib);
						
			for(i = 0; i < calibPointsList.Count - 1; i++)
			{
				// The next point is removed and i stays, so a run of identical points collapses
				// to one.
				if(calibPointsList[i].Equals(calibPointsList[i + 1]))
				{
					calibPointsList.RemoveAt(i + 1);
					i--;
				}
				else
				{
					diff = Math.Abs(calibPointsList[i + 1].In.Value - calibPointsList[i].In.Value);

					// A gap larger than 32767 gets a point inserted. The loop then steps onto the
					// new point, so a very wide gap can be split more than once.
					if(diff > 0x7FFF) 
					{
						LinearEquation le = new LinearEquation(
																calibPointsList[i].In.Value, calibPointsList[i].Out.Value,
																calibPointsList[i + 1].In.Value, calibPointsList[i + 1].Out.Value);

						CalibPoint interPoint =  new CalibPoint();

						le.GetIntermediateInteger(out interPoint.In.Value, out interPoint.Out.Value);

						// A midpoint at 65535 or above is not inserted.
						if (interPoint.In.Value < ushort.MaxValue)
						{
							calibPointsList.Insert(i + 1, interPoint);
						}
					}
				}
			}

			_calib = calibPointsList.ToArray();
		}
		#endregion

		#region getUnitCollection

		public List<UnitItem> GetUnitCollection() {
			return _units.GetUnitCollection();
		}

		/// <summary>
		/// Unrecognised text maps to NoScale, and so does "NO_SCALING", through the default branch.
		/// </summary>
		private ScalingType StringToScalingType(System.String s) {
			if (String.Compare(s, _axplusb, true) == 0) {
				return ScalingType.AXPlusB;
			} else if (String.Compare(s, _abdivx, true) == 0) {
				return ScalingType.ABDivX;
			} else if (String.Compare(s, _adivx, true) == 0) {
				return ScalingType.ADivX;
			} else {
				// default scaling is NoScale.
				return ScalingType.NoScale;
			}
		}

		/// <summary>
		/// NoScale writes "NO_SCALING", which StringToScalingType reads back as NoScale.
		/// </summary>
		private System.String ScalingTypeToString(ScalingType type) {
			switch (type) {
					case ScalingType.ABDivX:
						return _abdivx;						
					case ScalingType.ADivX:
						return _adivx;
					case ScalingType.AXPlusB:
						return _axplusb;
					case ScalingType.NoScale:
						return _noscale;
			}
			return _noscale;
		}
		#endregion
		#region Parsing

		/// <summary>
		/// TrimStart(null) strips leading white space. The match is a case-sensitive prefix, so any
		/// token that begins with the keyword passes.
		/// </summary>
		public static Boolean IsStatement(String s) {
			return s.TrimStart(null).StartsWith(_keyword);
		}

		/// <summary>
		/// Returns 0 for an exact keyword match and -1 otherwise.
		/// </summary>
		protected override int IsKeyword(String s) {
			if (!_keyword.Equals(s))
				return -1;
			return 0;
		}

		protected override String Keyword() {
			return _keyword;
		}

		/// <summary>
		/// Splits a name into a channel part of word characters and '%', an optional dash, an
		/// optional factor such as "10", ".5" or "0.1", and the remaining units text. "ENG-10MPH"
		/// gives channel "ENG", factor 10 and units "MPH". Because the channel part is greedy,
		/// "ENG10" without a dash has no factor.
		/// </summary>
		private void DisassembleScalingName(String scalingName) {
			Regex r = new Regex(@"(?<cname>[\w%]+)-?(?<factor>0?\.?\d+)?(?<units>.+)?", RegexOptions.CultureInvariant);

			Match m = r.Match(scalingName);

			_cname = m.Groups["cname"].Value;

			// A missing or unparsable factor falls back to 1.
			String temp = m.Groups["factor"].Value.Trim();

			// determine the factor.
			if (String.IsNullOrEmpty(temp)
				|| !double.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out _factor))
			{
				_factor = 1.0;
			}

			// determine the units.
			_units = new Units(m.Groups["units"].Value);
		}

		/// <summary>
		/// A factor above 1 is written as its integer part, so 10 gives "10" and 2.5 gives "2". A
		/// factor below 1 is written as "0." with zeros and a final 1 for each multiplication by
		/// ten needed to reach 1: 0.01 gives "0.01". A factor of exactly 1 gives an empty string.
		/// </summary>
		private String GetFactorString()
		{
			if(_factor > 1.0)
			{
				return ((int)_factor).ToString(CultureInfo.InvariantCulture);
			}
			else if(_factor < 1.0)
			{
				Double tmpFact = _factor;
				int len = 0;

				while(tmpFact < 1.0)
				{
					tmpFact = tmpFact * 10.0;
					len++;
				}

				return String.Format("0.{0}", "1".PadLeft(len, '0'));
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Builds the name from channel, dash, factor text and upper-cased units; the dash appears
		/// only when there is a factor or units. Channel ENG, factor 10 and units text "mph" give
		/// "ENG-10MPH".
		/// </summary>
		private String AssembleScalingName() {
			String name = (_cname==null)?"":_cname;
		
			// determine the units
			String u = _units.ToDefString();

			// add a dash if we need one
			if (_factor != 1 || !String.IsNullOrEmpty(u))
				name += "-";

			name += GetFactorString();

			if(!String.IsNullOrEmpty(u))
			{
				name += u.ToUpper();
			}

			return name;
		}

		/// <summary>
		/// Expected tokens are keyword, name, type, min, max, point count, the In/Out pairs and,
		/// for types other than AX+B, A and B. Example: "SCALING ENG-10MPH AX+B 0 1000 2 0 0 4095
		/// 1000". Fields parsed before a failure stay changed.
		/// </summary>
		public override Boolean Parse(String s) {
			// run the base parsing engine
			if (!base.Parse(s) || (tokens.Length < 3))
				return false;

			// parse the scaling name
			DisassembleScalingName(tokens[1]);

			// determine the scale type
			_type = StringToScalingType(tokens[2]);

			// NoScale needs only the first five tokens.
			if (tokens.Length < 5)
				return false;

			// declarations
			int numpnts = 0;

			// get the scaling range
			if (!Int32.TryParse(tokens[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out _min)
				|| !Int32.TryParse(tokens[4], NumberStyles.Integer, CultureInfo.InvariantCulture, out _max))
				return false;

			// if there is no scaling then just look for the max and min
			if (_type == ScalingType.NoScale)
				return true;

			// make sure that we have enough tokens
			if (tokens.Length < 6)
				return false;

			// get the number of scaling points
			if (!Int32.TryParse(tokens[5], NumberStyles.Integer, CultureInfo.InvariantCulture, out numpnts) || (numpnts <= 0))
			{
				return false;
			}

			// determine if it is a signed base quantity.
			_signed = _min < 0;

			// make sure that we have enough tokens
			int tokPos = 6;
			// AX+B with 2 points needs 6 + 4 = 10 tokens, and AB/X or A/X needs 2 more for the
			// constants.
			int totalTok = tokPos + (numpnts * 2) + ((_type == ScalingType.AXPlusB) ? 0 : 2);

			if (tokens.Length < totalTok)
				return false;

			// get the scaling points.
			int n;
			_calib = new CalibPoint[numpnts];

			for (int i = 0; i < numpnts; i++)
			{
				// Each token is first parsed as a number and then passed to the resolver. If both
				// fail, parsing still goes on.
				if (!_calib[i].In.Parse(tokens[tokPos]) && (_getVar != null) && _getVar(tokens[tokPos], out n))
					_calib[i].In.Value = n;

				if (!_calib[i].Out.Parse(tokens[tokPos + 1]) && (_getVar != null) && _getVar(tokens[tokPos + 1], out n))
					_calib[i].Out.Value = n;

				tokPos += 2;
			}

			// Reached only for non-AX+B types, whose two constants follow the points.
			if (tokPos < totalTok)
			{
				// get the fixed constants for the ABDivX scale
				if (!Int32.TryParse(tokens[tokPos], NumberStyles.Integer, CultureInfo.InvariantCulture, out _factorA)
					|| !Int32.TryParse(tokens[tokPos + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out _factorB))
				{
					return false;
				}
			}

			// if we made it here all is well
			return true;
		}
		#endregion

		#region Methods for scaling
		/// <summary>
		/// Piecewise-linear lookup over consecutive point pairs, where the first match in array
		/// order wins. Below the first input the first segment is extended, and beyond the start of
		/// the last segment that segment is used. Table (0,0), (100,50), (200,200) maps 150 to 125
		/// and -10 to -5. A one-point table skips the loop and throws.
		/// </summary>
		double AXPlusB(double value) {

			if (_calib.Length == 0) {
				throw new Exception("No calibration!");
			}

			for (int i = 0; i < _calib.Length - 1; i++) 
			{
				LinearEquation l = 
					new LinearEquation(_calib[i].In.Value, _calib[i].Out.Value, 
										_calib[i + 1].In.Value, _calib[i + 1].Out.Value);

				if (((i == 0) && (value < _calib[i].In.Value))
					|| ((i == (_calib.GetUpperBound(0) - 1)) && (value > _calib[i].In.Value))
					|| l.InRange(value))
				{
					return l.GetY(value);
				}
			}

			throw new Exception();
		} // AXPlusB 

		/// <summary>
		/// The same lookup run in reverse: outputs locate the segment, and the input is returned.
		/// </summary>
		double BackAXPlusB(double value) {

			if (_calib.Length == 0) {
				throw new Exception("No calibration!");
			}

			for(int i = 0; i < _calib.Length - 1; i++) 
			{
				LinearEquation l = 
					new LinearEquation(_calib[i].In.Value, _calib[i].Out.Value,
										_calib[i + 1].In.Value, _calib[i + 1].Out.Value);

				if (((i == 0) && (value < _calib[i].Out.Value))
					|| ((i == (_calib.GetUpperBound(0) - 1)) && (value > _calib[i].Out.Value))
					|| l.OutRange(value))
				{
					return l.GetX(value);
				}
			}

			throw new Exception();
		}

		/// <summary>
		/// The raw value is turned into A·B/value before the table lookup. The product A·B is
		/// formed in integers.
		/// </summary>
		double ABDivX(double value) {
			if(value == 0)
				throw new DivideByZeroException();

			return AXPlusB((double)(_factorA * _factorB) / value);
		} // ABDivX
		
		/// <summary>
		/// Inverse of ABDivX: the table inverse is taken first, and A·B is then divided by it.
		/// </summary>
		double BackABDivX(double value) {
			if(value == 0)
				throw new DivideByZeroException();

			return _factorA * _factorB / BackAXPlusB((double)value);
		}

		#endregion

		#region Scale

		/// <summary>
		/// NoScale only applies the factor. Example: AX+B table (0,0), (4095,1000) with factor 0.1
		/// maps 2048 to about 500.1 and then to about 50.0.
		/// </summary>
		public double Scale(double In) 
		{
			switch (_type) 
			{
				case ScalingType.ABDivX:
					In = ABDivX(In);
					break;
				case ScalingType.ADivX:
					// _factorA is an int and In is a double, so this is real division.
					In = AXPlusB(_factorA / In);
					break;
				case ScalingType.AXPlusB:
					In = AXPlusB(In);
					break;
			}
			In *= _factor;

			return In;
		}

		/// <summary>
		/// The factor is divided out first, and the raw result is rounded to the nearest integer,
		/// with halves going to even.
		/// </summary>
		public double BackScale(double Out) 
		{
			switch (_type) 
			{
			   case ScalingType.ABDivX:
					Out = Math.Round(BackABDivX(Out/_factor));
					break;
				case ScalingType.ADivX:
					Out = Math.Round(_factorA / BackAXPlusB(Out/_factor));
					break;
				case ScalingType.AXPlusB:
					Out = Math.Round(BackAXPlusB(Out/_factor));
					break;
			}

			return Out;
		}

		#endregion

		#region Override ToString()

		/// <summary>
		/// Writes the same token order that Parse reads, with each calibration point in its own
		/// text form.
		/// </summary>
		public override String ToString() {
			String result = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}",
											Keyword(), 
											AssembleScalingName(), 
											ScalingTypeToString(_type),
											_min, _max);

			if (_type == ScalingType.NoScale)
				return result;

			// An empty table writes neither the count nor the points.
			if (_calib.Length > 0) 
			{
				result += String.Format(CultureInfo.InvariantCulture, " {0}", _calib.Length);

				foreach (CalibPoint p in _calib) 
				{
					result += String.Format(CultureInfo.InvariantCulture, " {0}",p);
				}
			}

			if (_type != ScalingType.AXPlusB) 
			{
				result += String.Format(CultureInfo.InvariantCulture, " {0} {1}", _factorA, _factorB);
			}

			return result;
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// MemberwiseClone shares everything, so the calibration array and Units are replaced with
		/// copies, while the resolver is still shared.
		/// </summary>
		public object Clone() {
			ScalingItem c = MemberwiseClone() as ScalingItem;
			if (_calib != null) {
				c._calib = new CalibPoint[_calib.Length];
				Array.Copy(_calib, c._calib, _calib.Length);
			}
			if (_units != null) {
				c._units = new Units(_units);
			}
			return c;
		}

		#endregion
		#region wheel speed hacks
		/// <summary>
		/// The circumference is kept in point 1's output: millimetres as they are, inches in
		/// tenths. 25.47 in gives 254, because the cast truncates.
		/// </summary>
		public void SetWheelCircumference(float circum) {
			UnitType ut = GetWheelCircumferenceUnits();
			if (ut == UnitType.Millimeters) {
				_calib[1].Out.Value = (int)circum;
			} else {
				// inches
				_calib[1].Out.Value = (int)(circum * 10.0f);
			}
		}

		public float GetWheelCircumference() {
			UnitType ut = GetWheelCircumferenceUnits();
			if (ut == UnitType.Millimeters) {
				return _calib[1].Out.Value;
			} else {
				// inches
				return _calib[1].Out.Value / 10.0f;
			}
		}

		/// <summary>
		/// Metric speed units mean millimetres. Miles per hour means millimetres only when point
		/// 1's input is 16090 or 16093, otherwise inches. Every other unit means inches.
		/// </summary>
		public UnitType GetWheelCircumferenceUnits() {
			UnitType unit;
			switch (_units.GetUnitType()) {
				case UnitType.KilometersPerHour:
				case UnitType.MetersPerSecond:
				case UnitType.CentimetersPerSecond:
				case UnitType.MillimetersPerSecond:
					unit = UnitType.Millimeters;
					break;
				case UnitType.MilesPerHour:
					// RescaleWheelSpeed writes 16093 for miles per hour in the millimetre table,
					// so such a table still reads as millimetres after it is rescaled.
					if (_calib[1].In.Value == 16090 || _calib[1].In.Value == 16093) {
						unit = UnitType.Millimeters;
					} else {
						unit = UnitType.Inches;
					}
					break;
				default:
					unit = UnitType.Inches;
					break;
			}
			return unit;
		}

		/// <summary>
		/// Rewrites point 1's input and the B constant from a fixed table chosen by the
		/// circumference unit and the target unit. Unlisted targets throw.
		/// </summary>
		private void RescaleWheelSpeed(UnitType ut) {
			UnitType unit = GetWheelCircumferenceUnits();

			if (unit == UnitType.Millimeters) {
				switch (ut) {
					case UnitType.FeetPerSecond:
						_calib[1].In.Value = 3048;
						_factorB = 100;
						break;

					case UnitType.MillimetersPerSecond:
						_calib[1].In.Value = 1;
						_factorB = 10;
						break;

					case UnitType.CentimetersPerSecond:
						_calib[1].In.Value = 1;
						_factorB = 100;
						break;

					case UnitType.InchesPerSecond:
						_calib[1].In.Value = 254;
						_factorB = 100;
						break;

					case UnitType.MetersPerSecond:
						_calib[1].In.Value = 1000;
						_factorB = 10;
						break;

					case UnitType.MilesPerHour:
						_calib[1].In.Value = 16093;
						_factorB = 360;
						break;

					case UnitType.KilometersPerHour:
						_calib[1].In.Value = 10000;
						_factorB = 360;
						break;

					default:
						throw new Exception("Rescale not supported");

				}
			} else if (unit == UnitType.Inches) {
				switch (ut) {
					case UnitType.FeetPerSecond:
						_calib[1].In.Value = 12;
						_factorB = 10;
						break;

					case UnitType.MillimetersPerSecond:
						_calib[1].In.Value = 39;
						_factorB = 10000;
						break;

					case UnitType.CentimetersPerSecond:
						_calib[1].In.Value = 394;
						_factorB = 10000;
						break;

					case UnitType.InchesPerSecond:
						_calib[1].In.Value = 1;
						_factorB = 10;
						break;

					case UnitType.MetersPerSecond:
						_calib[1].In.Value = 394;
						_factorB = 100;
						break;

					case UnitType.MilesPerHour:
						_calib[1].In.Value = 6336;
						_factorB = 3600;
						break;

					case UnitType.KilometersPerHour:
						_calib[1].In.Value = 3937;
						_factorB = 3600;
						break;

					default:
						throw new Exception("Rescale not supported");

				}
			}
		}
		#endregion
		#region Picture-format
		/// <summary>
		/// Width is the digit count of the larger of max and |min|. Max 1000 with factor 0.01 gives
		/// width 4 minus 2 fraction digits, so "#0.00". Max 500 with factor 10 gives width 3 + 1,
		/// so "###0". Min -200 with signed input gives "-##0".
		/// </summary>
		public String GetPictureFormatString() {
			System.Text.StringBuilder result = new StringBuilder();
			// First get the format string....etc
			String factorstr = GetFactorString();

			int max = _max;
			if (Math.Abs(_min) > max) {
				max = Math.Abs(_min);
			}

			int width = max.ToString(CultureInfo.InvariantCulture).Length;
			int fracdigits = 0;

			if(_factor < 1.0)
			{
				// "0.01" is four characters long, which leaves 2 fraction digits.
				fracdigits = factorstr.Length - 2; // take out decimal and zero
				width -= fracdigits;
			}
			else if (_factor > 1.0)
			{
				width += (factorstr.Length - 1); // take out the first zero.
			}

			if(width > 1)
				result.Append('#', width-1);

			// force a 0.
			result.Append('0');

			if(_signed)
				result.Insert(0, "-");

			if(fracdigits > 0)
			{
				result.Append('.');

				result.Append('0', fracdigits);
			}

			return result.ToString();
		} // getPictureFormatString
		
		/// <summary>
		/// Method to convert """" into something that fits the new scaling.
		/// If no picture is specified, return the scaled format string.
		/// </summary>
		/// <param name="oldPicture">The picture that is displayed before scaling.</param>
		/// <returns>The new picture to display after scaling.</returns>
		public String GetPicture(String oldPicture) {
			// Old "SPD___##0.0" keeps the prefix "SPD___". A new "#0.00" then fits exactly, while
			// "###0.00" is two longer and becomes "SPD_###0.00". Without any '_', the prefix is
			// empty.
			String newPicture = GetPictureFormatString();

			// The prefix runs through the last '_'. A shorter new picture is padded with '_' so it
			// keeps the old total length, and a longer one eats into the prefix, down to none of it.
			String prefix = oldPicture.Substring(0, oldPicture.LastIndexOf('_') + 1);

			int extra = oldPicture.Length - prefix.Length - newPicture.Length;

			if (extra < 0) {
				newPicture = newPicture.Insert(0, prefix.Substring(0, Math.Max(0, prefix.Length + extra)));
			} else {
				newPicture = newPicture.Insert(0, new String('_', extra));
				newPicture = newPicture.Insert(0, prefix);
			}

			return newPicture;
		}

		#endregion

		/// <summary>
		/// Converts the engineering min, max and every calibration output to the target unit.
		/// AdjustFactor then picks one power-of-ten factor for all of them, and the raw values are
		/// divided by it. The base Name is rebuilt from the new scaling name.
		/// </summary>
		public void Rescale(UnitType ut) {
			if (false == _units.IsUnitQuantity(ut)) {
				throw new Exception("Cannot rescale due to quantity mismatch");
			}

			// okay fun time.  Find the new maximum and minimum.  Calculate an
			// acceptable factor, and squish the calibration points to match.

			double newmin = _units.Convert(ut, this.MinOutValue);
			double newmax = _units.Convert(ut, this.MaxOutValue);

			double factor = 1.0;
			bool first = true;

			// now figure out the factor we need to keep the maximum value < 65535/32767.
			AdjustFactor(newmin, ref factor, ref first);
			AdjustFactor(newmax, ref factor, ref first);
			
			// Now convert all of the calibration points.
			double[] coords = new double[_calib == null ? 0 : _calib.Length];

			if (_type != ScalingType.NoScale) {
				// An AB/X velocity table with two points, converted to anything but knots, is
				// rewritten by RescaleWheelSpeed instead. A factor above 1 is moved into B as an
				// integer division, and otherwise the factor is reset to 1.
				if (_type == ScalingType.ABDivX && _units.IsQuantity(QuantityType.Velocity) && 2 == _calib.Length && ut != UnitType.Knots) {
					RescaleWheelSpeed(ut);
					if (factor > 1.0) {
						_factorB /= (int)factor;
					} else {
						factor = 1.0;
					}
				} else {
					for (int i = 0; i < _calib.Length; i++) {
						coords[i] = _units.Convert(ut, _calib[i].Out.Value * _factor);
						AdjustFactor(coords[i], ref factor, ref first);
					}

					for (int i = 0; i < coords.Length; i++) {
						_calib[i].Out.Value = (int)Math.Round(coords[i] / factor);
					}
				}
			}

			// Min and max are divided only now, by the final factor, which may have grown while
			// the points were converted.
			this._factor = factor;
			this._min = (int)Math.Round(newmin / factor);
			this._max = (int)Math.Round(newmax / factor);
			this._units.SetUnit(ut);
			this.Name = this.AssembleScalingName();
		}

		/// <summary>
		/// Zero values leave the factor alone. Unsigned first value 1234.5 with factor 1: the first
		/// loop goes down to 0.01, where 123450 is over the limit, and the second loop goes back up
		/// to 0.1, where 12345 fits. Later values can only raise the factor.
		/// </summary>
		private void AdjustFactor(double value, ref double factor, ref bool first) {
			if (value != 0) {
				int maxAllowable = _signed ? 32767 : 65535;

				// The factor is brought to the largest power of ten that keeps |value/factor| at
				// or below the limit. Because it only grows after the first value, it suits the
				// largest value seen.
				while (first && Math.Abs(value / factor) < maxAllowable)
				{
					factor = factor / 10.0;
				}
				while (Math.Abs(value / factor) > maxAllowable)
				{
					factor = factor * 10.0;
				}
				first = false;
			}
		}
	} // ScalingItem class
} // namespace
