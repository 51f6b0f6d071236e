/*
 * Works out a playback volume over one time window. start stores the window from startTime to
 * startTime plus the duration, along with the original volume. getVolume ramps up during the first
 * 500 time units (5 steps of 100) and down during the last 3000 (30 steps of 100). A fade that has
 * started gives 0 outside its window. In any other case the fade is cleared and the original
 * volume comes back. The fade-out check runs first, so it takes priority where the two ramps
 * overlap in a short window.
 */
namespace Zalnodor.Music.Player {
    class FadeControl {
        private bool _isStart;
        private uint _origin;
        private uint _startTime;
        private uint _endTime;
        /// <summary>
        /// Each entry is the length of one ramp step. The number of entries sets how many volume
        /// levels the ramp passes through.
        /// </summary>
        private uint[] _inCompartment  = {100,100,100,100,100};
        private uint[] _outCompartment = {
                                          100,100,100,100,100,
                                          100,100,100,100,100,
                                          100,100,100,100,100,
                                          100,100,100,100,100,
                                          100,100,100,100,100,
                                          100,100,100,100,100,
        };


        /// <summary>
        /// Re-evaluates whether either ramp covers current and stores the answer, which isFading
        /// then returns.
        /// </summary>
        public bool isStart(uint current) {
            if(this.isFadeOut(current)) {
                this._isStart = true;
            } else if(this.isFadeIn(current)) {
                this._isStart = true;
            } else {
                this._isStart = false;
            }
            return this._isStart;
        }

        public bool isFading() {
            return this._isStart;
        }

        private bool isFadeOut(uint current) {
            // True from the later of startTime and endTime - 3000 up to endTime. The uint cast wraps
            // on overflow.
            return this._startTime <= current && current <= this._endTime && !((uint)(current + this._outCompartment.Length * 100) < this._endTime);
        }
            
        private bool isFadeIn(uint current) {
            // True from startTime through startTime + 500 inclusive. The cast wraps if the sum
            // overflows.
            return this._startTime <= current && !(current > (uint)(this._startTime + this._inCompartment.Length * 100));
        }
        
        public void start(uint startTime, uint durationTime, uint originVolume) {
            this._startTime = startTime;
            this._endTime = startTime + durationTime;
            this._origin = originVolume;
            this._isStart = true;
        }
        
        public uint getVolume(uint current) {
            if(this.isFadeOut(current)) {
                // The time left before endTime picks the step. For example, with an original
                // volume of 100 and 150 units left, the value lands in step 1, giving 100 × 1 / 30
                // = 3.
                return this.getFadeVolume(this._endTime - current, this._outCompartment);
            } else if(this.isFadeIn(current)) {
                // For example, 250 units after the start lands in step 2, so an original volume of
                // 100 gives 100 × 2 / 5 = 40.
                return this.getFadeVolume(current - this._startTime, this._inCompartment);
            } else if(this._isStart && (this._startTime > current || current > this._endTime)) {
                return 0;
            } else {
                // Reached inside the window but outside both ramps, or when no fade has been
                // started. In either case the fade flag is cleared.
                this.reset();
                return this._origin;
            }
        }
        
        /// <summary>
        /// Finds the step whose cumulative end is past current and scales the volume by that step
        /// index, so the first step is silent. An elapsed value beyond every step returns the full
        /// original volume.
        /// </summary>
        private uint getFadeVolume(uint current, uint[] compartment) {
            uint i;
            uint timeOffset = 0;
            for(i = 0; i < compartment.Length; i++) {
                if(current < (compartment[i] + timeOffset)) {
                    return (this._origin * i) / (uint)compartment.Length;
                } else {
                    timeOffset += compartment[i];
                }
            }
            
            return this._origin;
        }
        
        public void reset() {
            this._isStart = false;
        }
        
        public void setOriginalVolume(uint volume) {
            this._origin = volume;
        }
    }
}
