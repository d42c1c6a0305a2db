// These are the challenges that can be played in the Two Columns Game. The representation of fractions are all based on simple fractions
public enum TCChallengeType {
    /// <summary>
    /// BuildBoard and the fraction-size logic switch on these values, so adding a value means
    /// handling it there too; Mixed adds no required pieces.
    /// </summary>
    OneAndSingleDenominator, // Challenge shows a column (interpreted as 1) and a single denominator piece (eg, 1/7)
    OverOneAndSingleDenominator, // Challenge shows a column (interpreted as 1) and a single pieces (eg, 5/7)
    OneWithTwoDenominators, // Similar to OneAndSingleDenominator, but uses two piece denominators (eg, 1/6 and 1/2)
    Proportions, // Challenge shows a column as representing a proper fraction (eg, 1/2), and the children must place denominator pieces that give an equivalent fraction
    ProportionsWithOne, // Similar to Proportions, but a unit piece is also given
    Mixed
};
