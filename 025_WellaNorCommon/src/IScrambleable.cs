/*
 * Declares in-place scrambling and unscrambling through caller-supplied string transforms;
 * implementers are also cloneable.
 */
using System;

namespace WellaNor.Common
{
    public interface IScrambleable : ICloneable
    {
        //Will scramble the object
        void Scramble(Func<string, string> scrambleFunc);

        //Will unscramble the object
        void Unscramble(Func<string, string> descrambleFunc);
    }
}
