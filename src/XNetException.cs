using System;

namespace XNetSocketClient
{
    /// <summary>
    /// XNetError
    /// </summary>
    public class XNetException:ApplicationException
    {
        /// <summary>
        /// 错误编号_en:error code
        /// </summary>
        public int ErrNo;
        /// <summary>
        /// 错误号_en:error num
        /// </summary>
        /// <param name="errNo"></param>
        /// <param name="errInfo"></param>
        public XNetException(int errNo, string errInfo):base(errInfo)
        {
            // ErrNo is the process-wide number from XNetErrItem, not the raw device code, so it
            // can be passed back to GetErrInfo.
            this.ErrNo = errNo;
        }
        /// <summary>
        /// 错误信息_en:error information
        /// </summary>
        /// <param name="errNo"></param>
        /// <returns></returns>
        public static string GetErrInfo(int errNo)
        {
            // Returns an empty string for errNo 0.
            return XNetErr.GetErrInfo(errNo);
        }
    }
}
