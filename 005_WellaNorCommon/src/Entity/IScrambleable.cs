using System;

namespace WellaNor.Common.Entity {
    /// <summary>
    /// Represents an object that its properties can be scrambled with the provided scramble function.
    /// </summary>
    public interface IScrambleable {

        /// <summary>
        /// Scramble the values that contains in this object using the provided scramble function.
        /// </summary>
        /// <param name="scrambleFunc">A function that defines how we scramble a value of a property.</param>
        void Scramble(Func<string, string> scrambleFunc);

        /// <summary>
        /// Unscramble the values that contains in this object using the provided unscramble function.
        /// </summary>
        /// <param name="unscrambleFunc">A function that defines how we unscramble a value of a property.</param>
        void Unscramble(Func<string, string> unscrambleFunc);
    }
}
