using System;
using System.Threading;
using System.ComponentModel;

namespace Mivimex
{
	/// <summary>
	/// Représente une action à éxécuter de façon asynchrone.
	/// </summary>
	public class AsyncAction
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="AsyncAction" />.
		/// </summary>
		public AsyncAction()
		{

		}

		/// <summary>
		/// Interrompt de force l'éxécution et annule l'action.
		/// </summary>
		public void Abort()
		{
			if (_thread != null)
				_thread.Abort();
		}

		/// <summary>
		/// Demande l'annulation de l'action.
		/// </summary>
		public void Cancel()
		{
			Cancel(false);
		}

		/// <summary>
		/// Demande l'annulation de l'action.
		/// </summary>
		/// <param name="wait">Indique si l'on attend la fin (annulation ou terminaison) de l'action.</param>
		public void Cancel(bool wait)
		{
			// Cancellation is cooperative: this only sets IsCancelling, which the Executing
			// handler must poll and answer by setting Cancel. The flag is raised once per run.
			if (_thread != null && !_cancelling)
			{
				_cancelling = true;

				// Join returns when the worker thread ends, which can be before Completed handlers
				// run on the thread pool. Waiting from inside the Executing handler would make the
				// thread wait on itself.
				if (wait)
					_thread.Join();
			}
		}

		/// <summary>
		/// Commence l'éxécution de l'action.
		/// </summary>
		public void Execute()
		{
			// _thread is cleared only in the completion callback, just before Completed is raised,
			// so a new run can be started from a Completed handler.
			if (_thread != null)
				throw new InvalidOperationException("Action en cours d'éxécution.");

			_error = null;
			_result = null;
			_cancelling = false;
			_thread = new Thread(ExecuteThreadStart);
			// A background thread, so a running action does not keep the process alive.
			_thread.IsBackground = true;
			_thread.Start();
		}

		private void ExecuteThreadStart()
		{
			bool isCancelled = false;

			try
			{
				// Envoi l'évènement d'exécution et attends qu'il soit levé.

				var executingEvent = new AsyncExecutingEventArgs();
				// Executing handlers run on the worker thread and do the actual work. They report
				// back through Cancel and Result.
				OnExecuting(executingEvent);

				if (executingEvent.Cancel)
				{
					// Si on demande l'annulation de l'action.

					isCancelled = true;
				}
				else
				{
					// Sinon, on obtient le résultat de l'action.

					_result = executingEvent.Result;
				}
			}
			catch (Exception e)
			{
				// Si on a levé une exception lors de l'exécution.

				isCancelled = true;
				// A failure is reported as cancelled, with the exception in Error, so Completed
				// handlers must check Error to tell the two apart.
				_error = e;
			}

			// Completed is raised on a thread-pool thread, not on the caller's thread. IsExecuting
			// stays true until this callback runs.
			WaitCallback completedCallback = (state) =>
			{
				_thread = null;
				_cancelling = false;
				OnCompleted((AsyncCompletedEventArgs)state);
			};

			var completedEvent = new AsyncCompletedEventArgs(_error, isCancelled, null);
			
			// On envoi l'évènement de terminaison dans un thread séparé afin de ne pas attendre.

			ThreadPool.QueueUserWorkItem(completedCallback, completedEvent);
		}

		/// <summary>
		/// Envoi l'évènement de progression de l'action.
		/// </summary>
		/// <param name="percent">Valeur de progression comprise entre 0 et 100.</param>
		public void Progress(int percent)
		{
			if (percent < 0 || percent > 100)
				throw new ArgumentOutOfRangeException("percent");

			// On envoi la mise à jour de la progression.

			Progress(new AsyncProgressingEventArgs(percent));
		}

		/// <summary>
		/// Envoi l'évènement de progression de l'action.
		/// </summary>
		/// <param name="args">Évènement de progression.</param>
		public void Progress(AsyncProgressingEventArgs args)
		{
			if (args == null)
				throw new ArgumentNullException("args");

			// Reports made while no run is in progress are dropped.
			if (_thread != null)
			{
				WaitCallback progressingCallback = (state) =>
				{
					OnProgressing((AsyncProgressingEventArgs)state);
				};

				// On envoi la mise à jour de la progression.
				ThreadPool.QueueUserWorkItem(progressingCallback, args);
			}
		}

		/// <summary>
		/// Survient lorsque l'action est terminée (annulée ou terminée).
		/// </summary>
		public event EventHandler<AsyncCompletedEventArgs> Completed;

		/// <summary>
		/// Survient lorsque l'action débute son exécution.
		/// </summary>
		public event EventHandler<AsyncExecutingEventArgs> Executing;

		/// <summary>
		/// Survient lorsque l'action progresse dans son exécution.
		/// </summary>
		public event EventHandler<AsyncProgressingEventArgs> Progressing;

		/// <summary>
		/// Obtient une valeur indiquant l'exception survenue durant l'éxécution.
		/// </summary>
		public Exception Error
		{
			get { return _error; }
		}

		/// <summary>
		/// Obtient une valeur indiquant si l'annulation de l'action a été demandée.
		/// </summary>
		public bool IsCancelling
		{
			get { return _cancelling; }
		}

		/// <summary>
		/// Obtient une valeur indiquant si l'action est en cours d'éxécution.
		/// </summary>
		public bool IsExecuting
		{
			get { return _thread != null; }
		}

		/// <summary>
		/// Obtient le résultat de l'action.
		/// </summary>
		public object Result
		{
			get { return _result; }
		}

		protected virtual void OnCompleted(AsyncCompletedEventArgs e)
		{
			if (Completed != null)
				Completed(this, e);
		}

		protected virtual void OnExecuting(AsyncExecutingEventArgs e)
		{
			if (Executing != null)
				Executing(this, e);
		}

		protected virtual void OnProgressing(AsyncProgressingEventArgs e)
		{
			if (Progressing != null)
				Progressing(this, e);
		}

		private Exception _error;
		private Object _result;
		private Thread _thread;
		private bool _cancelling;
	}

	/// <summary>
	/// Fournit les données des évènements d'éxécution asynchrone.
	/// </summary>
	public class AsyncExecutingEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="AsyncExecutingEventArgs" />.
		/// </summary>
		public AsyncExecutingEventArgs()
			: this(null)
		{

		}

		/// <summary>
		/// Initialise une nouvelle instance de <see cref="AsyncExecutingEventArgs" />.
		/// </summary>
		/// <param name="result">Résultat obtenu durant l'exécution.</param>
		public AsyncExecutingEventArgs(object result)
		{
			Result = result;
		}

		/// <summary>
		/// Obtient ou définit le résultat obtenu durant l'éxécution.
		/// </summary>
		public object Result { get; set; }
	}

	/// <summary>
	/// Fournit les données de mise à jour de la progression de l'éxécution asynchrone.
	/// </summary>
	public class AsyncProgressingEventArgs : EventArgs
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="AsyncProgressingEventArgs" />.
		/// </summary>
		public AsyncProgressingEventArgs()
			: this(0)
		{

		}

		/// <summary>
		/// Initialise une nouvelle instance de <see cref="AsyncProgressingEventArgs" />.
		/// </summary>
		/// <param name="percent">Pourcentage de progression.</param>
		public AsyncProgressingEventArgs(int percent)
		{
			Percent = percent;
		}

		/// <summary>
		/// Obtient ou définit la valeur de progression de l'éxécution asynchrone.
		/// </summary>
		public int Percent
		{
			get { return _percent; }
			set
			{
				if (value < 0 || value > 100)
					throw new ArgumentOutOfRangeException("value", "Valeur attendue de 0 à 100.");

				_percent = value;
			}
		}

		private int _percent;
	}
}
