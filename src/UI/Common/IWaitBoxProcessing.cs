namespace Qualero.LineGene.View.UI.Common
{
	/// <summary>
	/// 后台任务在工作线程上轮询的状态
	/// </summary>
	public interface IWaitBoxProcessing
	{
		bool Canceled { get; }
	}
}
