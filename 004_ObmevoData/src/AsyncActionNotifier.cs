/*
 * Bridges the step counting of ProgressNotifier to an AsyncAction. Every reset, step or completion
 * is passed on to the action as a percentage. A cancel request on the action stops the work at the
 * next step.
 */
using Mivimex;
using System;

namespace Obmevo.Data {
    public class AsyncActionNotifier : ProgressNotifier {
        private AsyncAction _action;

        public AsyncActionNotifier(AsyncAction action)
            : this(action, 1) {
            
        }

        public AsyncActionNotifier(AsyncAction action, int count)
            : base(count) {

            if (action == null)
                throw new ArgumentNullException("action");

            _action = action;
        }

        void ActionProgress() {
            // This is integer division, so Stage 3 with Count 8 gives 300 / 8 = 37. Count is at
            // least 1, so it never divides by zero.
            _action.Progress(Convert.ToInt32(100 * Stage / Count));
        }

        public override void NotifyCompleted() {
            base.NotifyCompleted();
            ActionProgress();
        }

        public override void NotifyProgressing() {
            // Cancellation is checked before advancing, so the cancelled step is never counted or
            // reported.
            if (_action.IsCancelling)
                throw new ActionCanceledException();
            base.NotifyProgressing();
            ActionProgress();
        }

        public override void NotifyReset() {
            base.NotifyReset();
            ActionProgress();
        }

    }
}
