/*
 * Integer fraction with in-place arithmetic: GCD drives Normalize, IsEquivalentTo and Add, which
 * rescale both sides to a common denominator and leave the result unreduced.
 */
using System;

public class I2Fraction : IComparable<I2Fraction> {
	public int numerador;
	public int denominador;

	public I2Fraction(int numerador = 0, int denominador = 1) {
		this.numerador = numerador;
		this.denominador = denominador;
	}

	/// <summary>
	/// Orders by denominator first, then numerator, so 3/2 sorts before 1/3; Ralteza2Logic uses
	/// this order to sort its piece values.
	/// </summary>
	public int CompareTo(I2Fraction other) {
		// First compare the denominators to try to use integer comparisons.
		int result = denominador.CompareTo(other.denominador);
		if (result == 0) {
			result = numerador.CompareTo(other.numerador);
		}
		return result;
	}

	/// <summary>
	/// Euclid's algorithm: GCD(12, 18) -&gt; GCD(18, 12) -&gt; GCD(12, 6) -&gt; GCD(6, 0) = 6.
	/// </summary>
	public static int GCD(int x, int y) {
		if (y == 0) {
			return x;
		}
		return GCD(y, x % y);
	}

	public void Normalize() {
		int gcd = GCD(numerador, denominador);
		if (gcd != 1) {
			numerador /= gcd;
			denominador /= gcd;
		}
	}

	public bool IsInteger() {
		return denominador == 1;
	}

	public bool IsEquivalentTo(I2Fraction other) {
		int denOtro = other.denominador;
		int numOtro = other.numerador;

		if (denOtro == denominador) {
			return numerador == numOtro;
		}

		int gcd = GCD(denOtro, denominador);
		int factorDen = denominador / gcd;
		int factorNumOtro = denOtro / gcd;
		return numerador * factorNumOtro == numOtro * factorDen;
	}

	/// <summary>
	/// 1/4 + 1/6: gcd 2, factors 2 and 3, so 1*3 + 1*2 = 5 over 4*3 = 12 gives 5/12, which stays
	/// unreduced.
	/// </summary>
	public void Add(I2Fraction other) {
		int denOtro = other.denominador;
		int numOtro = other.numerador;

		if (denOtro == denominador) {
			numerador += numOtro;
		} else {
			int gcd = GCD(denOtro, denominador);
			int factorDen = denominador / gcd;
			int factorNumOtro = denOtro / gcd;

			numerador = numerador * factorNumOtro + numOtro * factorDen;
			denominador *= factorNumOtro;
		}
	}
}
