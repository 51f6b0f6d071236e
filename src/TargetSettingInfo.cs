using System.Drawing;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// ターゲット登録ウィザードで決めた内容 (登録処理 makeUSBTargetInfo が読む)
    /// </summary>
    public class TargetSettingInfo
    {
        public string targetName;
        public Image targetIcon;
        public FileMask mediaFormatMask;
        /// <summary>機種名 (SOLBETORModel.ModelName)</summary>
        public string modelName;
        /// <summary>機種の種類 ("08TOS", "09WWN", "11JJN", "" など)</summary>
        public string modelType;
    }
}
