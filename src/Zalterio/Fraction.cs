using System;

namespace Zalterio
{
	/// <summary>
	/// Immutable rational number, always kept in lowest terms with a positive denominator, so 2/4 is
	/// stored as 1/2 and equal values are equal fractions. Operators return new fractions and never
	/// change their operands.
	/// </summary>
	public class Fraction
	{
		private readonly int				numerator,
											denominator;

		// ******************************************************************************
		public Fraction(int numerator, int denominator)
		{
			Reduce(ref numerator, ref denominator);
			this.numerator				= numerator;
			this.denominator			= denominator;
		}

		// ******************************************************************************
		/// <summary>
		/// Reads "n" or "n/d", e.g. "1", "1/2" or "3/2"; anything else, a zero denominator included,
		/// throws a FractionException wrapping the cause.
		/// </summary>
		public Fraction(string text)
		{
			int								num,
											den = 1;
			try
			{
				string[]					parts = text.Split('/');
				if(parts.Length > 2)
					throw new FormatException("More than one '/'");

				num = int.Parse(parts[0]);
				if(parts.Length == 2)
					den = int.Parse(parts[1]);
				Reduce(ref num, ref den);
			}
			catch(Exception e)
			{
				throw new FractionException("'" + text + "' is not a fraction", e);
			}
			numerator					= num;
			denominator					= den;
		}

		// ******************************************************************************
		public int Numerator
		{
			get { return numerator; }
		}

		// ******************************************************************************
		public int Denominator
		{
			get { return denominator; }
		}

		// ******************************************************************************
		/// <summary>
		/// Divides both terms by their greatest common divisor and moves the sign to the numerator,
		/// e.g. 2/-4 becomes -1/2 and 0/5 becomes 0/1.
		/// </summary>
		private static void Reduce(ref int num, ref int den)
		{
			if(den == 0)
				throw new DivideByZeroException();

			int								a = Math.Abs(num),
											b = Math.Abs(den);
			while(b != 0)
			{
				int							t = a % b;
				a = b;
				b = t;
			} // EOF while Euclid

			if(den < 0)
				a = -a;
			num /= a;
			den /= a;
		}

		// ******************************************************************************
		public static implicit operator Fraction(int value)
		{
			return new Fraction(value, 1);
		}

		// ******************************************************************************
		/// <summary>
		/// The true value, e.g. 0.5f for 1/2. No int or long conversion is declared, so (float)f
		/// always comes here.
		/// </summary>
		public static explicit operator float(Fraction f)
		{
			return (float)f.numerator / f.denominator;
		}

		// ******************************************************************************
		public static Fraction operator +(Fraction a, Fraction b)
		{
			return new Fraction(a.numerator * b.denominator + b.numerator * a.denominator, a.denominator * b.denominator);
		}

		// ******************************************************************************
		public static Fraction operator -(Fraction a, Fraction b)
		{
			return new Fraction(a.numerator * b.denominator - b.numerator * a.denominator, a.denominator * b.denominator);
		}

		// ******************************************************************************
		/// <summary>
		/// Sign of a - b; denominators are positive, so cross-multiplying keeps the order.
		/// </summary>
		private static int Compare(Fraction a, Fraction b)
		{
			return ((long)a.numerator * b.denominator).CompareTo((long)b.numerator * a.denominator);
		}

		// ******************************************************************************
		public static bool operator <(Fraction a, Fraction b)
		{
			return Compare(a, b) < 0;
		}

		// ******************************************************************************
		public static bool operator >(Fraction a, Fraction b)
		{
			return Compare(a, b) > 0;
		}

		// ******************************************************************************
		public static bool operator <=(Fraction a, Fraction b)
		{
			return Compare(a, b) <= 0;
		}

		// ******************************************************************************
		public static bool operator >=(Fraction a, Fraction b)
		{
			return Compare(a, b) >= 0;
		}

		// ******************************************************************************
		/// <summary>
		/// Equal values, since both sides are in lowest terms; null equals only null.
		/// </summary>
		public static bool operator ==(Fraction a, Fraction b)
		{
			if((object)a == null)
				return (object)b == null;
			return a.Equals(b);
		}

		// ******************************************************************************
		public static bool operator !=(Fraction a, Fraction b)
		{
			return !(a == b);
		}

		// ******************************************************************************
		public override bool Equals(object obj)
		{
			Fraction						other = obj as Fraction;
			return (object)other != null && numerator == other.numerator && denominator == other.denominator;
		}

		// ******************************************************************************
		public override int GetHashCode()
		{
			return numerator * 397 ^ denominator;
		}
	}

} // EOF namespace Zalterio
