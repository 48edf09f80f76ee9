namespace OFD_Prisabex.MvvM.Models
{
    /// <summary>
    /// 录制参数模型
    /// </summary>
    public class RecordingParametersModels
    {
        /// <summary>
        /// 采样频率
        /// </summary>
        public int SampleRate { get; set; } = 44100;

        /// <summary>
        /// 采样大小
        /// </summary>
        public int Bits { get; set; } = 16;
        /// <summary>
        /// 声道数
        /// </summary>
        public int Channels { get; set; } = 2;

        /// <summary>
        /// 是否录制麦克风
        /// </summary>
        public bool IsRecordMicrophone { get; set; } = false;

        /// <summary>
        /// 是否录制系统声音
        /// </summary>
        public bool IsrecordSystem { get; set; } = false;
    }
}
