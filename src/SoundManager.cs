/*
 * Plays the program's sound effects. Initialize must run first: it creates an XAudio2 engine and a
 * stereo 44.1 kHz mastering voice, and opens the flash WAV once as a shared SoundStream. PlaySound
 * then plays some fixed WAV files through SoundPlayer and replays the preloaded stream for every
 * other sound type. Uninitialize disposes the shared stream and the engine.
 */
using NAudio.Wave;
using SharpDX.Multimedia;
using SharpDX.XAudio2;
using System;
using System.IO;
using System.Media;

namespace FlashAnzanKyogi
{
    public class SoundManager
    {
        private const string COUNTDOWN_SOUND_PATH = "./sounds/Cbc1.wav";
        private const string FLASH_SOUND_PATH = "./sounds/Cbc1.wav";
        private const string CORRECT_ANSWER_SOUND_PATH = "./sounds/correct_answer.wav";
        private const string INCORRECT_ANSWER_SOUND_PATH = "./sounds/Incorrect_answer.wav";

        public enum SoundType
        {
            StartUp,
            LevelDisplay,
            CoundDown,
            Flash,
            EnterAnswer,
            Answer,
            correct_answer,
            Incorrect_answer
        }

        private static bool use_xaudio2 = true;
        private static MasteringVoice masteringVoice = null;
        private static XAudio2 xaudio2 = null;
        /// <summary>
        /// Holds the flash WAV for the whole session. Every default-case PlaySound rewinds and
        /// replays it, so it must stay open until Uninitialize.
        /// </summary>
        private static SoundStream stream = null;
        private static WaveStream audioStream = null;

        public static void Initialize()
        {
            use_xaudio2 = true;
            if (use_xaudio2) {
                xaudio2 = new XAudio2();
                // Two channels at 44,100 Hz; each source voice created later is mixed into this
                // output.
                masteringVoice = new MasteringVoice(xaudio2, 2, 44100);
                stream = new SoundStream(File.OpenRead(FLASH_SOUND_PATH));
            }
            else {
                audioStream = new WaveFileReader(FLASH_SOUND_PATH);
            }
        }

        public static void Uninitialize()
        {
            if (stream != null) {
                stream.Dispose();
                stream = null;
            }
            if (use_xaudio2) {
                if (xaudio2 != null) {
                    masteringVoice.Dispose();
                    xaudio2.Dispose();
                }
            }
        }

        /// <summary>
        /// 音量を0.0から1.0の範囲で設定します
        /// </summary>
        /// <param name="volume"></param>
        public static void SetVolume(float volume)
        {
            // Needs Initialize first, because masteringVoice stays null until then.
            masteringVoice.SetVolume(volume);
        }

        public static void PlaySoundFile(string path, bool sync =false)
        {
            // A new SoundPlayer is created on each call; with sync set, the calling thread blocks
            // until the file finishes.
            var player = new SoundPlayer(path);
            if (sync) {
                player.PlaySync();
            } else {
                player.Play();
            }
        }

        /// <summary>
        /// 音をならす。。
        /// </summary>
        /// <param name="soundType"></param>
        public static void PlaySound(SoundType soundType)
        {
            switch (soundType) {
                case SoundType.Answer:
                    // Picks one of six answer clips at random and plays it synchronously, so the
                    // caller waits until it ends.
                    string[] sound_file_answer = {
                        "./sounds/1-1.WAV", "./sounds/2-1.WAV", "./sounds/3-1.WAV", "./sounds/4-1.WAV", "./sounds/5-1.WAV", "./sounds/6-1.WAV"
                    };
                    var rnd = new System.Random();
                    var index = rnd.Next(sound_file_answer.Length);
                    PlaySoundFile(sound_file_answer[index], true);
                    break;
                case SoundType.correct_answer:
                    PlaySoundFile(CORRECT_ANSWER_SOUND_PATH);
                    break;
                case SoundType.Incorrect_answer:
                    PlaySoundFile(INCORRECT_ANSWER_SOUND_PATH);
                    break;
                // StartUp, LevelDisplay, CoundDown, Flash and EnterAnswer all reach this branch
                // and play the same preloaded stream.
                default:
                    //音を鳴らす
                    if (use_xaudio2) {
                        PlaySoundStream(xaudio2, stream);
                    } else {
                        // Uses 100 ms latency; the player disposes itself once playback stops.
                        var player = new WaveOut() { DesiredLatency=100 };
                        player.Init(audioStream);
                        audioStream.Seek(0, SeekOrigin.Begin);
                        player.Play();
                        player.PlaybackStopped += (sender, e) => {
                            player.Dispose();
                        };
                    }
                    break;
            }
        }
        static private void PlaySoundStream(SharpDX.XAudio2.XAudio2 device, SharpDX.Multimedia.SoundStream stream)
        {
            // Rewinding lets repeated calls reuse one stream. The buffer covers the full stream
            // length and is marked as the last buffer.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            var buffer = new AudioBuffer
            {
                Stream = stream.ToDataStream(),
                AudioBytes = (int)stream.Length,
                Flags = BufferFlags.EndOfStream
            };

            SharpDX.Multimedia.WaveFormat wformat = stream.Format;
            // A new source voice for each call lets overlapping plays mix instead of cutting each
            // other off. The third argument enables the callback events that BufferEnd needs.
            var sourceVoice = new SourceVoice(device, wformat, true);
            //再生が終わったらボイスを破棄する（コールバックの中では破棄できないので別スレッドで）
            sourceVoice.BufferEnd += (context) => System.Threading.Tasks.Task.Run(() => sourceVoice.Dispose());
            sourceVoice.SubmitSourceBuffer(buffer, stream.DecodedPacketsInfo);
            // Start returns at once and playback continues on the XAudio2 side, so PlaySound does
            // not block here.
            sourceVoice.Start();
        }
    }
}
