/*
 * Looks up interface text by key, using the Messages resources of this assembly and the current
 * thread's UI culture.
 */
using System.Resources;

namespace Qualero.LineGene
{
    /// <summary>
    /// 界面文字:按当前界面语言读取 Messages.resx 中的消息
    /// </summary>
    public static class I18nHelper
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("Qualero.LineGene.Messages", typeof(I18nHelper).Assembly);

        public static string GetMessage(string key)
        {
            // ResourceManager returns null for a key it does not have.
            return resourceManager.GetString(key);
        }
    }
}
