/*
 * Title, text and cancel option for the wait box, set through an initializer.
 */
namespace Qualero.LineGene.View.UI.Common
{
	/// <summary>
	/// 等待框显示前由初始化器设置的内容
	/// </summary>
	public interface IWaitBoxInitializer
	{
		string WaitTitle { get; set; }

		string WaitText { get; set; }

		bool CanCancel { get; set; }
	}
}
