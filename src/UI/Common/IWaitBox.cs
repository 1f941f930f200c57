/*
 * Contract for showing a wait box while a job runs on a background thread. One overload lets an
 * initializer set the wait box's contents; the other takes only a title.
 */
using System;

namespace Qualero.LineGene.View.UI.Common
{
	/// <summary>
	/// 显示等待框并在后台线程上运行任务
	/// </summary>
	public interface IWaitBox
	{
		void Process(Action<IWaitBoxProcessing> processer, Action<IWaitBoxInitializer> initializer);

		void Process(Action<IWaitBoxProcessing> processer, string title);
	}
}
