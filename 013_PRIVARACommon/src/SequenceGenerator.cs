/*
 * Produces an integer sequence that moves by a fixed step, starting at 1 by default, and lets the
 * next value be read without consuming it.
 */
namespace PRIVARA.Common
{
    public class SequenceGenerator
    {
        private int baseId;
        private int step;

        public SequenceGenerator()
        {
            this.step = 1;
            this.baseId = 0;
        }
        public SequenceGenerator(int startValue, int stepValue)
        {
            // For example, start 10 with step 5 gives a first NextValue of 14, because the base is
            // stored as 9.
            this.baseId = startValue - 1;  // Header generate next first.  
            this.step = stepValue;
        }

        public int CurrentValue { get { return this.baseId; } }
        public int NextValue
        {
            get
            {
                // Reading this property advances the sequence, while PeekNextValue does not.
                return this.baseId += step;
            }
        }

        public int PeekNextValue { get { return this.baseId + step; } }
    }
}
