using System;
using System.Security.Cryptography;
using System.Text;

namespace Qualero.LineGene
{
    /// <summary>
    /// 密码加密:随机盐与 MD5
    /// </summary>
    public class EncryptionHelper
    {
        //每次调用生成新的随机盐
        public string GetRandomString()
        {
            return RandomNumberGenerator.GetHexString(32, true);
        }

        //字符串 UTF-8 字节的 MD5,32 位小写十六进制
        public string Md5Encrypt(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
