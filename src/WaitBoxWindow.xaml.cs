/*
 * Shows a modal wait dialog, owned by the main window, while a delegate runs on a background
 * thread. Process runs the initializer, wires up a BackgroundWorker and then blocks in ShowDialog.
 * The Loaded handler starts the worker. On completion the worker's exception is stored, the worker
 * is cleared and the window closes, after which Process rethrows that exception on the caller's
 * thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Services;
using Qualero.LineGene.View.UI.Common;

namespace Qualero.LineGene.View.UI.Windows
{
	public partial class WaitBoxWindow : Window, IWaitBox, IWaitBoxInitializer, IWaitBoxProcessing
	{
		private static ILogger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Builds the default wait text from the title, so "Saving" becomes "Saving, Please wait."
		/// </summary>
		public static Func<string, string> TitleToTextConveter = title => $"{title}, Please wait.";

		private BackgroundWorker _bkgWorker;
		/// <summary>
		/// Makes sure the Loaded handler starts the worker only once.
		/// </summary>
		private bool _isRunning;
		private bool _canCancel;

		public WaitBoxWindow()
		{
			InitializeComponent();

			Owner = Application.Current.MainWindow;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		public string WaitTitle
		{
			get { return this.Title; }
			set { this.Title = value; }
		}

		public string WaitText
		{
			get { return this.txtDescription.Text; }
			set { this.txtDescription.Text = value; }
		}

		public bool CanCancel
		{
			get { return _canCancel; }
			set { _canCancel = value; }
		}


		public bool Canceled { get; private set; }

		public Exception Error { get; private set; }

		public void Process(Action<IWaitBoxProcessing> processer, Action<IWaitBoxInitializer> initializer)
		{
			if (processer == null)
			{
				throw new ArgumentNullException("processer");
			}

			if (initializer == null)
			{
				throw new ArgumentNullException("initializer");
			}

			using (ProcessWaiting.Start(this, false))
			{
				initializer(this);

				_bkgWorker = new BackgroundWorker();
				_bkgWorker.DoWork += (sender, e) =>
				{
					// DoWork runs on a pool thread, so that thread's culture is set here.
					AppStartupService.SetCurrentThreadCulture();

					processer(this);
				};
				_bkgWorker.RunWorkerCompleted += (sender, e) =>
				{
					// Must be cleared before Close, or OnClosing would cancel the close.
					_bkgWorker = null;

					if (e.Error != null)
					{
						logger.Error(e.Error);
						this.Error = e.Error;
					}

					this.Close();
				};

				// Blocks until the completion handler closes the window.
				this.ShowDialog();

				if (this.Error != null)
				{
					throw this.Error;
				}
			}
		}

		public void Process(Action<IWaitBoxProcessing> processer, string title)
		{
			if (string.IsNullOrEmpty(title))
			{
				throw new ArgumentNullException("title");
			}

			this.Process(processer, x =>
				{
					x.WaitTitle = title;
					x.WaitText = TitleToTextConveter(title);
				});
		}

		private void ThisLoaded(object sender, EventArgs e)
		{
			if (_isRunning)
			{
				return;
			}

			_isRunning = true;

			this.pgbProgressBar.IsIndeterminate = true;

			this._bkgWorker.RunWorkerAsync();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (e.Cancel)
			{
				return;
			}

			if (this._bkgWorker == null)
			{
				return;
			}

			// A close request only sets Canceled when CanCancel is true, and the window stays open
			// either way until the worker finishes.
			if (CanCancel)
			{
				this.Canceled = true;
			}

			e.Cancel = true;
		}
	}
}
