// SharpDX.XAudio2 の代わり（スタンドイン）です。NuGet で SharpDX.XAudio2 が手に入らないため、
// SoundManager が呼ぶメンバーだけを持ち、再生そのものは NAudio の WaveOutEvent に任せます。
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;

namespace SharpDX.XAudio2
{
    public enum BufferFlags
    {
        EndOfStream = 0x40
    }

    public class AudioBuffer
    {
        public DataStream Stream { get; set; }
        public int AudioBytes { get; set; }
        public BufferFlags Flags { get; set; }
    }

    /// <summary>
    /// 音声デバイス。マスターボイスの音量を持つ
    /// </summary>
    public class XAudio2 : IDisposable
    {
        internal float Volume = 1.0f;

        public void Dispose()
        {
        }
    }

    public class MasteringVoice : IDisposable
    {
        private XAudio2 device;

        public MasteringVoice(XAudio2 device, int inputChannels, int inputSampleRate)
        {
            this.device = device;
        }

        /// <summary>
        /// 音量を0.0から1.0の範囲で設定します
        /// </summary>
        public void SetVolume(float volume)
        {
            device.Volume = volume;
        }

        public void Dispose()
        {
        }
    }

    public class SourceVoice : IDisposable
    {
        private XAudio2 device;
        private SharpDX.Multimedia.WaveFormat format;
        private byte[] data;
        private WaveOutEvent player;

        /// <summary>
        /// 渡したデータを再生し終えたときに呼ばれる
        /// </summary>
        public event Action<IntPtr> BufferEnd;

        public SourceVoice(XAudio2 device, SharpDX.Multimedia.WaveFormat sourceFormat, bool enableCallbackEvents)
        {
            this.device = device;
            this.format = sourceFormat;
        }

        public void SubmitSourceBuffer(AudioBuffer buffer, uint[] decodedXMWAPacketInfo)
        {
            // Each call replaces the held data instead of queueing another buffer as XAudio2 does,
            // and the packet info and Flags are ignored.
            data = new byte[buffer.AudioBytes];
            buffer.Stream.Position = 0;
            buffer.Stream.Read(data, 0, data.Length);
        }

        /// <summary>
        /// 渡されたPCMデータを、その形式のまま、デバイスの音量で再生する
        /// </summary>
        public void Start()
        {
            var waveFormat = WaveFormat.CreateCustomFormat((WaveFormatEncoding)format.Encoding, format.SampleRate,
                format.Channels, format.AverageBytesPerSecond, format.BlockAlign, format.BitsPerSample);
            var source = new RawSourceWaveStream(data, 0, data.Length, waveFormat);
            player = new WaveOutEvent();
            // Volume is read once here, so a later SetVolume does not change a sound already
            // playing, unlike an XAudio2 mastering voice.
            player.Init(new VolumeSampleProvider(source.ToSampleProvider()) { Volume = device.Volume });
            player.PlaybackStopped += (sender, e) => {
                BufferEnd?.Invoke(IntPtr.Zero);
            };
            player.Play();
        }

        public void Dispose()
        {
            if (player != null) {
                player.Dispose();
                player = null;
            }
        }
    }
}
