/*
 * Counts progress steps from 0 up to Count, where Count is MainCount × SecondaryCount. This lets a
 * caller split each main step into sub-steps. Subclasses override the Notify methods to report
 * each change.
 */
using System;

namespace Obmevo.Data {
    public abstract class ProgressNotifier {
        private int _stage;

        protected ProgressNotifier()
            : this(1) {
        }

        private int _count = 1;
        private int _mainCount = 1;
        private int _secondaryCount = 1;
        protected ProgressNotifier(int count) {
            CheckCount("count", count);
            _mainCount = count;
            _secondaryCount = 1;
            // SecondaryCount starts at 1, so Count equals the given count.
            _count = _mainCount * _secondaryCount;
        }

        private void CheckCount(string paramName, int count) {
            if (count < 1)
                throw new ArgumentOutOfRangeException(paramName, "La valeur doit être supérieure à 0.");
        }

        public virtual void NotifyCompleted() {
            _stage = _count;
        }

        public virtual void NotifyProgressing() {
            // Stage is clamped, so extra calls past Count leave it at Count.
            _stage = Math.Min(_stage + 1, _count);
        }

        public virtual void NotifyReset() {
            _stage = 0;
        }

        public int Count {
            // Setting Count directly makes MainCount the value and resets SecondaryCount to 1.
            // Every count must be at least 1, so Count is never zero.
            set {
                CheckCount("value", value);
                _count = _mainCount = value;
                _secondaryCount = 1;
            }
            get {
                return _count;
            }
        }

        public int MainCount {
            set {
                CheckCount("value", value);
                _mainCount = value;
                _count = _mainCount * _secondaryCount;
            }
            get {
                return _mainCount;
            }
        }

        public int SecondaryCount {
            set {
                // For example, with MainCount 2 and SecondaryCount 29, Count becomes 58.
                CheckCount("value", value);
                _secondaryCount = value;
                _count = _mainCount * _secondaryCount;
            }
            get {
                return _secondaryCount;
            }
        }

        public int Stage {
            get {
                return _stage;
            }
        }

    }
}
