/*
 * Shows a wait cursor on an element until the returned object is disposed, and can also disable
 * the element. It remembers the cursor and enabled state at start and puts them back on dispose.
 * Use it in a using block, so that an exception still restores the element.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Qualero.LineGene.View.UI.Common
{
	/// <summary>
	/// 在释放前让元素显示等待光标,可选地禁用它;释放时恢复原状
	/// </summary>
	public static class ProcessWaiting
	{
		public static IDisposable Start(FrameworkElement element, bool disable)
		{
			return new Waiting(element, disable);
		}

		private sealed class Waiting : IDisposable
		{
			private readonly FrameworkElement _element;
			private readonly Cursor _cursor;
			private readonly bool _isEnabled;
			private readonly bool _disable;

			public Waiting(FrameworkElement element, bool disable)
			{
				_element = element;
				// The cursor and enabled state are saved before they change. With nested calls,
				// disposing in reverse order returns the element to its first state.
				_cursor = element.Cursor;
				_isEnabled = element.IsEnabled;
				_disable = disable;

				element.Cursor = Cursors.Wait;
				if (disable)
				{
					element.IsEnabled = false;
				}
			}

			public void Dispose()
			{
				_element.Cursor = _cursor;
				if (_disable)
				{
					// Only restored when it was changed, so a change made to IsEnabled meanwhile
					// is kept otherwise.
					_element.IsEnabled = _isEnabled;
				}
			}
		}
	}
}
