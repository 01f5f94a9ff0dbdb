/*
 * Runs a fixed list of AsyncAction objects one after another, starting each one only when the
 * previous one raises Completed. The only run state is the index field: -1 means idle, and
 * otherwise it points at the running action, with Execute, ExecuteCurrent and the Completed
 * handler moving it forward. Each action's Completed, Executing and Progressing events are relayed
 * as CurrentCompleted, CurrentExecuting and CurrentProgressing, with the manager as sender. Cancel
 * and Abort reach only the action now running, and a cancelled completion ends the chain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Mivimex
{
    public class AsyncActionManager
    {
        /// <summary>
        /// Copy of the constructor's sequence, so later changes to the caller's collection do not
        /// affect the run order.
        /// </summary>
        private List<AsyncAction> _actions;
        /// <summary>
        /// -1 while idle, otherwise the position of the running action; IsExecuting and
        /// CurrentAction are both derived from it.
        /// </summary>
        private int _currentIndex;

        /// <exception cref="System.ArgumentNullException"></exception>
        public AsyncActionManager(
            IEnumerable<AsyncAction> actions)
        {
            if (actions == null)
            {
                throw new ArgumentNullException("actions");
            }

            // Null entries are rejected up front because ExecuteCurrent treats a null current
            // action as the end of the list, which would silently cut the run short.
            if (actions.Count(a => a == null) != 0)
            {
                throw new ArgumentNullException("actions[]");
            }

            this._actions = new List<AsyncAction>(actions);
            this._currentIndex = -1;
        }

        /// <exception cref="System.ArgumentNullException"></exception>
        public AsyncActionManager(params AsyncAction[] actions)
            : this(actions as IEnumerable<AsyncAction>)
        {
        }

        public void Abort()
        {
            // Does nothing when no run is in progress.
            if (!IsExecuting)
                return;

            AsyncAction action = CurrentAction;

            if (action != null)
                action.Abort();
        }

        public void Cancel()
        {
            Cancel(false);
        }

        public void Cancel(bool wait)
        {
            if (!IsExecuting)
                return;

            AsyncAction action = CurrentAction;

            if (action != null)
                action.Cancel(wait);
        }

        /// <exception cref="System.InvalidOperationException"></exception>
        public void Execute()
        {
            // A second run cannot start before the first one ends, since both would share the same
            // index.
            if (IsExecuting)
                throw new InvalidOperationException("Actions en cours d'éxécution.");

            // With an empty list the index stays -1, so nothing runs and no event is raised.
            if (_actions.Count != 0)
            {
                _currentIndex = 0;
                ExecuteCurrent();
            }
        }

        private void ExecuteCurrent()
        {
            AsyncAction action = CurrentAction;

            // Reached when the index has moved one past the last action; resetting to -1 is how a
            // full run ends.
            if (action == null)
            {
                _currentIndex = -1;
                return;
            }

            // Handlers are attached just before starting and removed on completion, so events are
            // relayed only while this action is the current one.
            action.Completed += AsyncAction_Completed;
            action.Executing += AsyncAction_Executing;
            action.Progressing += AsyncAction_Progressing;

            action.Execute();
        }

        private void AsyncAction_Completed(object sender, AsyncCompletedEventArgs e)
        {
            AsyncAction action = (AsyncAction)sender;

            // Supprimer les abonnements aux évènements
            // pour éviter les interférences dûes aux actions
            // parallèles non prises en compte.

            action.Completed -= AsyncAction_Completed;
            action.Executing -= AsyncAction_Executing;
            action.Progressing -= AsyncAction_Progressing;

            // Passer à l'action suivante

            OnCurrentCompleted(e);

            // CurrentCompleted has already been raised, so its handlers still see CurrentIndex on
            // the finished action. Only cancellation stops the chain; an error carried in e does
            // not. With 3 actions, after index 2 completes it becomes 3, and ExecuteCurrent finds
            // no action and resets it to -1.
            if (!e.Cancelled && _currentIndex < _actions.Count)
            {
                _currentIndex++;
                ExecuteCurrent();
            }
            else
                _currentIndex = -1;
        }

        private void AsyncAction_Executing(object sender, AsyncExecutingEventArgs e)
        {
            OnCurrentExecuting(e);
        }

        private void AsyncAction_Progressing(object sender, AsyncProgressingEventArgs e)
        {
            OnCurrentProgressing(e);
        }

        public AsyncAction this[int index]
        {
            get
            {
                // Valid indexes run from 0 to Count - 1.
                if (index < 0 || index >= _actions.Count)
                    throw new ArgumentOutOfRangeException("index");

                return _actions[index];
            }
        }

        public int Count
        {
            get { return _actions.Count; }
        }

        public AsyncAction CurrentAction
        {
            get
            {
                if (_currentIndex >= 0 && _currentIndex < _actions.Count)
                    return _actions[_currentIndex];
                else
                    return null;
            }
        }

        public int CurrentIndex
        {
            get { return _currentIndex; }
        }

        public bool IsExecuting
        {
            // True from Execute until the last action completes or one is cancelled.
            get { return _currentIndex != -1; }
        }

        public event EventHandler<AsyncCompletedEventArgs> CurrentCompleted;

        public event EventHandler<AsyncExecutingEventArgs> CurrentExecuting;

        public event EventHandler<AsyncProgressingEventArgs> CurrentProgressing;

        protected virtual void OnCurrentCompleted(AsyncCompletedEventArgs e)
        {
            EventHandler<AsyncCompletedEventArgs> handler = this.CurrentCompleted;

            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnCurrentExecuting(AsyncExecutingEventArgs e)
        {
            EventHandler<AsyncExecutingEventArgs> handler = this.CurrentExecuting;

            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnCurrentProgressing(AsyncProgressingEventArgs e)
        {
            EventHandler<AsyncProgressingEventArgs> handler = this.CurrentProgressing;

            if (handler != null)
                handler(this, e);
        }
    }
}
