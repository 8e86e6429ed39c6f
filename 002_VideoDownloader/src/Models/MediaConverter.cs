/*
 * Converts one downloaded media file into the format chosen by a ConversionOutput, using
 * COM-created converter and media-source objects. StartConversion builds the whole setup in a
 * fixed order: converter, output folder check, source, preset, codec profile, container format,
 * video track, audio track. Then it saves to the output path and starts a polling timer. Output
 * sizes, frame rates, sample rates, sample sizes, channel counts and bitrates are derived from the
 * preset, the input track and codec or audio-profile limits. The timer reports progress and end of
 * conversion, and failures go out through the Error property and the ErrorOccured event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using Common.CodecProfiles;
using Common.Presets;
using FMMediaFormatsLib;
using FMProfileManager;
using VideoDownloader.Enums;
using VideoDownloader.Tools;

namespace VideoDownloader.Models
{
    /// <summary>
    /// One instance handles one input/output pair; the converter, media source, preset and codec
    /// profile fields are filled by StartConversion and read by Pause, Resume, Stop and the timer
    /// callback.
    /// </summary>
    public class MediaConverter
    {
        /// <summary>
        /// Poll period in milliseconds for reading converter progress, so about five progress
        /// checks per second.
        /// </summary>
        private const int ConversionTimerInterval = 200;
        private const string IPodCodecProfileID = "h264_ipod";
        private const string PSPCodecProfileID = "h264_psp";
        private const string AndroidProfileID = "h264_pc";
        private const string OriginalVideoProfileID = "h264_pc";
        private const string MP3AudioProfileID = "libmp3lame";

        private const int DefaultChannelsAmount = 2;

        /// <summary>
        /// Coefficients of the quadratic in MinVideoBitrate: A, B and C act on the square root of
        /// the frame area, and the result is multiplied by the vertical fit factor.
        /// </summary>
        private const double DefaultMinBitrateParabolaA = 0.000994186435778;
        private const double DefaultMinBitrateParabolaB = 0.19499989879073;
        private const double DefaultMinBitrateParabolaC = 0.0;
        private const double DefaultMinBitrateVerticalFit = 1000.0;
        /// <summary>
        /// Frame rate at which MinVideoBitrate applies no frame-rate correction; rates below it
        /// lower the minimum and rates above it raise it.
        /// </summary>
        private const double DefaultFramerateBitrateThreshold = 30.0;

        public delegate void ConversionEndedEventHandler(object sender);

        public delegate void ErrorOccuredEventHandler(object sender);

        public delegate void ProgressChangedEventHandler(object sender);

        /// <summary>
        /// Static, so it is shared by every MediaConverter instance; each audio helper calls
        /// SetDefaultProperties before setting its own filter so that values from the previous
        /// helper do not carry over.
        /// </summary>
        private static readonly AudioProfile _audioProfileManager = new AudioProfile();

        /// <summary>
        /// Source of the preset key and preset name used by GetPreset.
        /// </summary>
        private readonly ConversionOutput _conversionTo;

        private string _filename;

        private string _outFile;
        /// <summary>
        /// Created in the constructor but started only after a successful Save in Start.
        /// </summary>
        private System.Timers.Timer _convertTimer;

        /// <summary>
        /// Set by InitializeConverter; every other step of StartConversion and the
        /// Pause/Resume/Stop methods call into this object.
        /// </summary>
        private FMVideoConverterLib.VideoConverter _videoConverter;
        private Preset _selectedPreset;
        private VideoCodecProfile _selectedProfile;
        private FMMediaSourceLib.IMediaSourceFile _mediaSource;
        /// <summary>
        /// Read by the timer callback, which ignores ticks unless this is Converting; Pause, Resume
        /// and Stop change it.
        /// </summary>
        private ConverterStatus _status;
        private ConverterError _converterError;

        /// <summary>
        /// Creates new instance of media converter.
        /// </summary>
        /// <param name="filename">Input media file.</param>
        /// <param name="outputName">Output media file.</param>
        public MediaConverter(string filename, string outputName, ConversionOutput convertTo)
        {
            // The constructor only stores the paths and creates the timer, so no converter work
            // happens until StartConversion is called.
            _filename = filename;
            _outFile = outputName;
            _conversionTo = convertTo;
            InitializeConverterTimer();
        }


        /// <summary>
        /// Assigning any value other than ConverterError.None raises ErrorOccured immediately, on
        /// the thread that made the assignment; assigning None only stores the value.
        /// </summary>
        public ConverterError Error
        {
            get { return _converterError; }
            set
            {
                _converterError = value;
                if(_converterError != ConverterError.None)
                {
                    OnErrorOccured();
                }
            }
        }

        /// <summary>
        /// The Elapsed handler runs on a thread-pool thread, so ProgressChanged and ConversionEnded
        /// are raised off the caller's thread.
        /// </summary>
        private void InitializeConverterTimer()
        {
            _convertTimer = new System.Timers.Timer(ConversionTimerInterval);
            _convertTimer.Elapsed += ConvertTimerElapsed;
        }


        /// <summary>
        /// Errors are not thrown to the caller: any exception during setup is caught, sets Error to
        /// InitializationFailed and so raises ErrorOccured.
        /// </summary>
        public void StartConversion()
        {
            try
            {
                // The converter must exist first, because SetMediaSource hands the opened source
                // to it and later steps set its format and tracks.
                InitializeConverter();
                var isOutputFolder = FilenameTools.CheckOutputFolder(_outFile);
                if(!isOutputFolder)
                    throw new Exception("Output folder not exists and cannot be created.");
                // The source must be open before the preset-driven steps, because the file format
                // and both track formats are read from it.
                SetMediaSource();
                // The preset is needed by every following step; for the "MP3" group the video
                // codec profile and the video track setup are skipped, because _selectedProfile
                // would not be loaded.
                _selectedPreset = GetPreset();
                if(_selectedPreset.GroupName != "MP3")
                    LoadCodecProfiles();
                InitializeFileFormat();
                if(_selectedPreset.GroupName != "MP3")
                    SetCodecVideo();
                // Audio is configured for every group, including MP3.
                SetCodecAudio();
                // Only reached when all setup steps succeeded; Start itself reports a failed save
                // through Error rather than by throwing.
                Start();
            }
            catch(Exception e)
            {
                Trace.WriteLine("Conversion initialization failed.");
                Trace.WriteLine(e.Message);
                // Setting Error here raises ErrorOccured before the fields below are cleared.
                Error = ConverterError.InitializationFailed;
                // Clearing these fields leaves the instance without a source or a timer after a
                // failed start.
                _mediaSource = null;
                _convertTimer = null;
            }
        }

        private void Start()
        {
            // A non-zero return from Save is treated as failure; the timer is then not started, so
            // no progress or end events follow.
            var result = _videoConverter.Save(_outFile);
            if(result != 0)
            {
                Trace.WriteLine("VideoConverter cannot save file.");
                Error = ConverterError.CannotSave;
                return;
            }
            // Polling starts only after Save returns 0.
            _convertTimer.Start();
        }

        private void InitializeFileFormat()
        {
            // The container metadata of the input is passed to GetFileFormat so that tag fields
            // can be copied into the output.
            var mediaSourceFile = _mediaSource.GetFormat();
            var fileFormat = GetFileFormat((FormatFile)mediaSourceFile);
            _videoConverter.SetFileFormat(fileFormat);
        }

        private void LoadCodecProfiles()
        {
            // Looks up the codec profile named by the preset's video section; a missing entry
            // throws, and StartConversion turns that into InitializationFailed.
            var tryGetCodecProfile = ConverterSettings.Instance.CodecProfiles.TryGetValue(_selectedPreset.Video.CodecProfile,
                                                                                           out _selectedProfile);
            if (!tryGetCodecProfile)
                throw new Exception("Codec profiles initialization failed");
        }


        private void SetCodecVideo()
        {
            // The profile's video codec preset supplies the codec string, per-pass options and
            // pass count used below.
            VideoCodecPreset videoCodecPreset = _selectedProfile.VideoCodecPreset(false, 0);

            //get original format
            FormatCodecVideo inputCodecVideo = (FormatCodecVideo)_mediaSource.GetTrackCodecFormat(
                (int)FM_TrackType.FM_TRACK_VIDEO, 0);

            //set codec name
            var outputCodecVideo = new FormatCodecVideo { CodecBSTR = videoCodecPreset.CodecSTR };

            //set resolution
            int origWidth = 0;
            int origHeight = 0;
            // The cast yields null when the source has no usable video format; width and height
            // then stay 0 and OutputWidthHeight works from those zeros.
            if (inputCodecVideo != null)
            {
                origWidth = inputCodecVideo.Width;
                origHeight = inputCodecVideo.Height;
            }
            // Selected codec +
            SetCodecOptions(videoCodecPreset, outputCodecVideo);
            //fill --pass X
            outputCodecVideo.PassCount = videoCodecPreset.PassCount > 0 ? videoCodecPreset.PassCount : 1;


            //get OUTPUT preset
            FrameRateStruct outputFrameRate = GetCodecFramerate(inputCodecVideo);
            // The time base is written before SetOutputSizeBitrate, so the FrameRate value it
            // reads for the bitrate is taken after the time base is set; the pass count set above
            // falls back to 1 when the preset gives 0 or less.
            SetCodecTimeBasePixelFormat(outputCodecVideo, outputFrameRate);
            // Size and bitrate are derived from the input resolution, the preset limits and the
            // codec limits.
            SetOutputSizeBitrate(outputCodecVideo, origWidth, origHeight);
            // The finished format is applied to video track 0 only.
            _videoConverter.SetTrackFormat((int)FM_TrackType.FM_TRACK_VIDEO, 0, outputCodecVideo);
        }

        private void SetCodecAudio()
        {
            // Only audio track 0 of the source is read; it may be null when the source has no
            // audio.
            FormatCodecAudio inputFormatAudio = _mediaSource.GetTrackCodecFormat(
                (int)FM_TrackType.FM_TRACK_AUDIO, 0);
            // A null result comes back when either the input has no audio or the preset has no
            // audio section, and that null is passed on to SetTrackFormat.
            FormatCodecAudio outputFormatAudio = OutputFormatAudio(_selectedPreset, inputFormatAudio);
            _videoConverter.SetTrackFormat((int)FM_TrackType.FM_TRACK_AUDIO, 0, outputFormatAudio);
        }

        /// <summary>
        /// Copies each option string of the codec preset into the output format's per-pass slot,
        /// indexed by the option's PassIndex minus one.
        /// </summary>
        private static void SetCodecOptions(VideoCodecPreset videoCodecPreset, IFormatCodecVideo outputCodecVideo)
        {
            var selectedCodecOptions = videoCodecPreset.Options;
            // An empty option collection leaves every pass slot unchanged.
            foreach(var codecOption in selectedCodecOptions)
            {
                //Last pass is always #0
                outputCodecVideo[codecOption.PassIndex - 1] = codecOption.Options;
            }
        }

        /// <summary>
        /// Starts from the input track's time base, or a default FrameRateStruct when there is no
        /// video track, and lets the preset-based OutputFrameRate choose the final rate.
        /// </summary>
        private FrameRateStruct GetCodecFramerate(FormatCodecVideo inputCodecVideo)
        {
            var origFrameRate = new FrameRateStruct();
            // Without an input video track the original rate stays at the struct's default values.
            if (inputCodecVideo != null)
            {
                origFrameRate.TimeNum = inputCodecVideo.TimeBaseNum;
                origFrameRate.TimeDen = inputCodecVideo.TimeBaseDen;
            }

            FrameRateStruct outputFrameRate;
            // The instance overload is used here; it may replace the input rate with the preset's
            // rate and then snap it to the codec's supported list.
            OutputFrameRate(_selectedPreset, origFrameRate, out outputFrameRate);
            return outputFrameRate;
        }

        /// <summary>
        /// Works out the output frame size first and then the bitrate for that size, because the
        /// bitrate formulas depend on the final width and height.
        /// </summary>
        private void SetOutputSizeBitrate(IFormatCodecVideo outputCodecVideo, int width, int height)
        {
            //+set H W
            int newWidth;
            int newHeight;
            OutputWidthHeight(_selectedPreset, width, height,
                              out newWidth, out newHeight);
            // Output size is set with a 1:1 sample aspect, so pixels are treated as square.
            outputCodecVideo.InitBySampleAspect(newWidth, newHeight, 1, 1);

            //+ bitrate
            outputCodecVideo.Bitrate = OutputVideoBitrate(_selectedPreset,
                                                          newWidth, newHeight,
                                                          outputCodecVideo.FrameRate);
        }

        /// <summary>
        /// Every output video track gets YUV 4:2:0 planar pixels, whatever the input format was.
        /// </summary>
        private static void SetCodecTimeBasePixelFormat(IFormatCodecVideo outputCodecVideo, FrameRateStruct outputFrameRate)
        {
            //set framerate
            outputCodecVideo.TimeBaseDen = outputFrameRate.TimeDen;
            outputCodecVideo.TimeBaseNum = outputFrameRate.TimeNum;

            outputCodecVideo.PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P;
        }

        /// <summary>
        /// Codec choice order: the preset's codec string wins; otherwise the input's codec ID is
        /// kept; if the input has none, the MP3 codec string is used.
        /// </summary>
        private static FormatCodecAudio OutputFormatAudio(Preset preset, FormatCodecAudio inputFormatAudio)
        {
            FormatCodecAudio outputFormat = null;
            // Both an input audio format and a preset audio section are required; otherwise no
            // audio format is built.
            if (inputFormatAudio != null && preset.Audio != null)
            {
                // The steps below must run in this order, because each later value is filtered
                // against the ones chosen before it: channels, then sample rate, then sample size,
                // then bitrate.
                outputFormat = new FormatCodecAudio();
                //codec name
                if (!string.IsNullOrEmpty(preset.Audio.CodecSTR))
                    outputFormat.CodecBSTR = preset.Audio.CodecSTR;
                else if (inputFormatAudio.CodecID != FM_CodecID.FM_CODEC_ID_NONE)
                {
                    outputFormat.CodecID = inputFormatAudio.CodecID;
                }
                else
                    outputFormat.CodecBSTR = MP3AudioProfileID;

                //--CHANNELS   
                outputFormat.Channels = OutputChannels(preset, inputFormatAudio);
                // The sample rate is filtered using the channel count just chosen.
                outputFormat.SampleRate = OutputSampleRate(preset, inputFormatAudio, outputFormat.Channels);
                //--SAMPLE
                outputFormat.SampleFormat =
                    IntToSampleFormat(OutputSampleSize(preset, inputFormatAudio, outputFormat.Channels,
                                                       outputFormat.SampleRate));

                //--BIT RATE
                outputFormat.Bitrate = OutputAudioBitrate(preset, outputFormat.Channels,
                                                          outputFormat.SampleRate,
                                                          SampleFormatToInt(outputFormat.SampleFormat));
            }
            return outputFormat;
        }

        #region Channels, Samplerate, SampleSize...
        /// <summary>
        /// Picks a channel count: the preset's value when positive, else the input's channel count
        /// when positive, else 2; the result is then snapped to the counts the audio profile
        /// allows, within the preset's min/max.
        /// </summary>
        private static int OutputChannels(Preset preset, FormatCodecAudio inputAudioCodec = null)
        {
            if (preset.Audio == null)
                return 0;

            // Example: preset value 0 and input with 6 channels gives 6 before filtering; if the
            // profile only lists 1 and 2, OutputValue finds nothing at or above 6 and returns the
            // largest allowed, 2.
            var outputChannels = DefaultChannelsAmount;
            if (preset.Audio.Channels.Value > 0)
            {
                outputChannels = preset.Audio.Channels.Value;
            }
            else if (inputAudioCodec != null && inputAudioCodec.Channels > 0)
            {
                outputChannels = inputAudioCodec.Channels;
            }

            // The filter is built from format, upper-cased group name and codec string only, since
            // the channel count is the value being chosen.
            _audioProfileManager.SetDefaultProperties();
            _audioProfileManager.Format = preset.FormatFile.Format;
            _audioProfileManager.Group = preset.GroupName.ToUpper();
            _audioProfileManager.GUIView = (byte)1; //only basic
            _audioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
            _audioProfileManager.SetFilter();
            var channelsInByte = _audioProfileManager.GetChannels();
            List<int> channels = channelsInByte.Select(channel => (int)channel).ToList();
            // GetChannels returns bytes, so they are widened to ints before being passed to
            // OutputValue.
            return OutputValue(channels, outputChannels,
                               preset.Audio.Channels.Min, preset.Audio.Channels.Max);
        }

        /// <summary>
        /// Maps a bit depth back to a sample format; any size other than 8, 16, 24 or 32 becomes
        /// FM_SAMPLE_FMT_NONE. This is the inverse of SampleFormatToInt for those four values.
        /// </summary>
        private static FM_SampleFormat IntToSampleFormat(int sampleSize)
        {
            switch(sampleSize)
            {
                case 8:
                    return FM_SampleFormat.FM_SAMPLE_FMT_U8;
                case 16:
                    return FM_SampleFormat.FM_SAMPLE_FMT_S16;
                case 24:
                    return FM_SampleFormat.FM_SAMPLE_FMT_FLT;
                case 32:
                    return FM_SampleFormat.FM_SAMPLE_FMT_S32;
            }
            return FM_SampleFormat.FM_SAMPLE_FMT_NONE;
        }

        /// <summary>
        /// Picks the bits per sample: the preset's value when positive, else 16; the result is
        /// snapped to the sizes the profile allows for the already chosen channels and sample rate.
        /// </summary>
        private static int OutputSampleSize(Preset preset, FormatCodecAudio inputAudioCodec, int channels, int sampleRate)
        {
            if (preset.Audio == null)
                return 0;

            // Channels and sample rate are part of this filter, so the allowed sizes depend on the
            // values chosen earlier in OutputFormatAudio.
            _audioProfileManager.SetDefaultProperties();
            _audioProfileManager.Format = preset.FormatFile.Format;
            _audioProfileManager.Group = preset.GroupName.ToUpper();
            _audioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
            _audioProfileManager.SamplePerSec = sampleRate;
            _audioProfileManager.Channels = (byte)channels;
            _audioProfileManager.GUIView = (byte)1; //only basic
            _audioProfileManager.SetFilter();

            // 16 is the fallback whenever the preset gives no positive sample size.
            int outputSampleSize = 16;
            if (preset.Audio.SampleSize.Value > 0)
            {
                outputSampleSize = preset.Audio.SampleSize.Value;
            }
            else if (inputAudioCodec != null)
            {
                var bsf = SampleFormatToInt(inputAudioCodec.SampleFormat);
                if (bsf <= 0)
                    outputSampleSize = 16;
            }

            // GetBitsPerSample returns bytes; they are copied into an int list for OutputValue.
            var sizesInByte = _audioProfileManager.GetBitsPerSample();
            List<int> ints = new List<int>();
            foreach(var sizeInByte in sizesInByte)
            {
                ints.Add(sizeInByte);
            }
            // With no allowed sizes reported, the requested size is returned after clamping to the
            // preset's min/max.
            return OutputValue(ints, outputSampleSize,
                               preset.Audio.SampleSize.Min, preset.Audio.SampleSize.Max);
        }

        /// <summary>
        /// Picks the audio bitrate from the preset value or an estimate from channels and sample
        /// rate; codecs that accept any bitrate skip the profile filter.
        /// </summary>
        private static int OutputAudioBitrate(Preset preset, int channels, int sampleRate, int sampleSize)
        {
            if (preset.Audio == null)
                return 0;

            int bitsPerSample = 1;
            // Channel counts 1, 2, 6 and 8 map to factors 1, 2, 4 and 5; every other count keeps
            // factor 1.
            switch(channels)
            {
                case 1:
                    bitsPerSample = 1;
                    break;
                case 2:
                    bitsPerSample = 2;
                    break;
                case 6:
                    bitsPerSample = 4;
                    break;
                case 8:
                    bitsPerSample = 5;
                    break;
            }

            int origAudioBitrate;
            if (preset.Audio.Bitrate.Value > 0)
            {
                origAudioBitrate = preset.Audio.Bitrate.Value;
            }
            else
            {
                // Example: stereo at 44100 Hz with no preset bitrate gives 2 * 2.5 * 44100 =
                // 220500.
                origAudioBitrate = (int)(bitsPerSample * 2.5 * sampleRate);
            }

            // For such codecs the value is returned as is, without the preset's min/max clamp that
            // OutputValue would apply.
            if (_audioProfileManager.isAnyBitrate(preset.Audio.CodecSTR))
            {
                return origAudioBitrate;
            }

            // The full filter includes channels, sample rate and bits per sample, so the allowed
            // byte rates match all previously chosen audio parameters.
            _audioProfileManager.SetDefaultProperties();
            _audioProfileManager.GUIView = (byte)1; //only basic
            _audioProfileManager.Format = preset.FormatFile.Format;
            _audioProfileManager.Group = preset.GroupName.ToUpper();
            _audioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
            _audioProfileManager.Channels = (byte)channels;
            _audioProfileManager.SamplePerSec = sampleRate;
            _audioProfileManager.BitsPerSample = (byte)sampleSize;
            _audioProfileManager.SetFilter();
            var bitrates = _audioProfileManager.GetBytesPerSec();

            // The values passed here come from GetBytesPerSec and are compared directly with the
            // bitrate figure.
            return OutputValue(bitrates, origAudioBitrate, preset.Audio.Bitrate.Min,
                               preset.Audio.Bitrate.Max);
        }

        // minValue/maxValue = 0 means unlimited
        private static int OutputValue(List<int> possibleValues, int origValue, int minValue = 0, int maxValue = 0)
        {
            //set val in limits
            if (origValue < minValue)
                origValue = minValue;
            // Clamps the requested value to [min, max] first; a max of 0 or less is treated as no
            // upper limit.
            if (origValue > maxValue && maxValue > 0)
                origValue = maxValue;

            //no possible value - use orig value, but it is in limits
            if (possibleValues == null)
                return origValue;
            // With no allowed values, the clamped request is the result.
            if (possibleValues.Count == 0)
                return origValue;
            // Works on a sorted copy so the caller's list keeps its order. Example: allowed 22050,
            // 44100, 48000, request 32000, no limits: the first allowed value at or above the
            // request is 44100. With a request of 96000, nothing is at or above it, the largest
            // allowed value 48000 is below the request, and 48000 is returned.
            List<int> possSamplesPerSecs = new List<int>(possibleValues);
            possSamplesPerSecs.Sort();

            //get first possible, which is not less than min or max
            for (int i = 0; i < possSamplesPerSecs.Count; i++)
            {
                // The first value at or above the request is taken only if it also respects the
                // maximum; otherwise the scan continues.
                if (possSamplesPerSecs[i] >= origValue)
                {
                    if (possSamplesPerSecs[i] <= maxValue || maxValue <= 0)
                    {
                        return possSamplesPerSecs[i];
                    }
                }
            }

            //any possible value didn't found, orig < min, or all possible < orig, but <=max
            // or orig <min and all possible > max (possible values have priority before max)
            if (possSamplesPerSecs.Last() < minValue
                || possSamplesPerSecs.Last() < origValue)
            {
                // skip min
                return possSamplesPerSecs.Last();
            }

            //orig >max and all possible <min, use max value
            if (possSamplesPerSecs.First() > maxValue)
            {
                // skip max
                return possSamplesPerSecs.First();
            }

            //last possible value
            return possSamplesPerSecs.Last();
        }

        /// <summary>
        /// Gives the bit depth for the four known sample formats and 0 for anything else;
        /// OutputSampleSize and OutputFormatAudio rely on that 0 for unknown formats.
        /// </summary>
        private static int SampleFormatToInt(FM_SampleFormat sampleFormat)
        {
            switch(sampleFormat)
            {
                case FM_SampleFormat.FM_SAMPLE_FMT_U8:
                    return 8;
                case FM_SampleFormat.FM_SAMPLE_FMT_S16:
                    return 16;
                case FM_SampleFormat.FM_SAMPLE_FMT_FLT:
                    return 24;
                case FM_SampleFormat.FM_SAMPLE_FMT_S32:
                    return 32;
            }
            return 0;
        }

        /// <summary>
        /// Picks the sample rate: the preset's value when positive, else the input's rate when
        /// positive, else 48000; the result is snapped to the rates the profile allows for the
        /// chosen channel count.
        /// </summary>
        private static int OutputSampleRate(Preset preset, FormatCodecAudio inputAudioCodec, int channels)
        {
            if (preset.Audio == null)
                return 0;

            _audioProfileManager.SetDefaultProperties();
            _audioProfileManager.Format = preset.FormatFile.Format;
            _audioProfileManager.Group = preset.GroupName.ToUpper();
            _audioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
            _audioProfileManager.Channels = (byte)channels;
            _audioProfileManager.GUIView = (byte)1; //only basic
            _audioProfileManager.SetFilter();

            // Example: preset 0 and input 44100 gives 44100; if the profile lists 32000 and 48000,
            // OutputValue returns 48000, the first allowed value at or above it.
            int outputSampleRate = 48000;
            if (preset.Audio.SampleRate.Value > 0)
            {
                outputSampleRate = preset.Audio.SampleRate.Value;
            }
            else if (inputAudioCodec != null && inputAudioCodec.SampleRate > 0)
            {
                outputSampleRate = inputAudioCodec.SampleRate;
            }

            // The profile's list comes back as ints, so it goes to OutputValue without conversion.
            List<int> possSamplesPerSecs = _audioProfileManager.GetSamplePerSec();

            return OutputValue(possSamplesPerSecs, outputSampleRate,
                               preset.Audio.SampleRate.Min, preset.Audio.SampleRate.Max);
        }

        #endregion

        /// <summary>
        /// Returns the preset bitrate when given, else an estimate from the codec's formula; either
        /// way it is raised to at least the computed minimum and the preset minimum, then capped by
        /// the codec's maximum.
        /// </summary>
        private int OutputVideoBitrate(Preset preset, int width, int height, double framerate)
        {
            // -1 stays only if there is no preset bitrate and no codec entry; even then the
            // Math.Max below replaces it with the minimum.
            int outputVideoBitrate = -1; //if we can't calculate new bitrate, use input

            // The minimum depends on the final frame size and frame rate, so it is computed after
            // OutputWidthHeight.
            int minVideoBitrate = MinVideoBitrate(width, height, framerate);
            // Codec limits come from the codec manager, keyed by the codec string of the profile's
            // preset for index 1.
            VideoCodec codecParam = ConverterSettings.Instance.CodecManager.VideoCodecByCodecSTR(
                    _selectedProfile.VideoCodecPreset(false, 1).CodecSTR);
            //user's bitrate
            if (preset.Video.Bitrate.Value > 0)
                outputVideoBitrate = preset.Video.Bitrate.Value;
            else if (codecParam != null)
            {
                //preset have no property - use advanced settings, calculate new bitrate
                switch(codecParam.BitrateFormulaNum)
                {
                    // Each formula case computes diagonal * 2000 * sqrt(fps / 24). Example:
                    // 640x480 at 24 fps has a diagonal of 800, giving 1,600,000.
                    case 0:
                        outputVideoBitrate =
                            (int)(Math.Sqrt(width * width + height * height) * 2000.0 * Math.Sqrt(framerate / 24.0));
                        break;
                    case 1:
                        outputVideoBitrate =
                            (int)(Math.Sqrt(width * width + height * height) * 2000.0 * Math.Sqrt(framerate / 24.0));
                        break;
                    default:
                        outputVideoBitrate =
                            (int)(Math.Sqrt(width * width + height * height) * 2000.0 * Math.Sqrt(framerate / 24.0));
                        break;
                }
            }

            // The result is never below the larger of the computed minimum and the preset minimum,
            // even when the preset gave an explicit lower value.
            outputVideoBitrate = Math.Max(Math.Max(minVideoBitrate, preset.Video.Bitrate.Min), outputVideoBitrate);
            // The codec maximum is applied last, so it can pull the value below the minimum set on
            // the previous line.
            if (codecParam != null)
            {
                if (codecParam.MaxBitrate > 0)
                    outputVideoBitrate = Math.Min(codecParam.MaxBitrate, outputVideoBitrate); //if exceeded; change
            }

            return outputVideoBitrate;
        }


        /// <summary>
        /// Calculation of the minimum necessary bit-rate depending on frame size and frame rate.
        /// </summary>
        /// <param name="width">Frame width</param>
        /// <param name="height">Frame height</param>
        /// <param name="framerate">Frame rate</param>
        /// <returns>Necessary bit rate.</returns>
        private static int MinVideoBitrate(int width, int height, double framerate)
        {
            // Uses the square root of the frame area as the resolution measure; for 640x480 that
            // is about 554.3.
            double resolutionPercAverage = Math.Sqrt(width * height);

            // For 640x480 the quadratic gives about 305.4 + 108.1 = 413.5, times 1000, so about
            // 413,000.
            double averagePerc =
                (DefaultMinBitrateParabolaA * resolutionPercAverage * resolutionPercAverage +
                 DefaultMinBitrateParabolaB * resolutionPercAverage +
                 DefaultMinBitrateParabolaC) * DefaultMinBitrateVerticalFit;

            // This truncated value is the result only at exactly the threshold frame rate.
            int minBitrate = (int)averagePerc;

            // Below the threshold the minimum shrinks by the squared relative distance and above
            // it grows by it: for 640x480 at 15 fps the factor is 1 - 0.25 = 0.75, giving about
            // 310,000, and at 60 fps the factor is 2, giving about 827,000.
            if (framerate < DefaultFramerateBitrateThreshold)
                minBitrate = (int)((1.0 - Math.Pow((framerate - DefaultFramerateBitrateThreshold) / DefaultFramerateBitrateThreshold, 2.0)) * averagePerc);
            else if (framerate > DefaultFramerateBitrateThreshold)
                minBitrate = (int)((1.0 + Math.Pow((framerate - DefaultFramerateBitrateThreshold) / DefaultFramerateBitrateThreshold, 2.0)) * averagePerc);
            return minBitrate;
        }

        /// <summary>
        /// It converts, approximates, and rounds the source dimensions in order to meet the preconditions.
        /// </summary>
        /// <param name="preset">The definition of the target presets.</param>
        /// <param name="inputWidth">Input width</param>
        /// <param name="inputHeight">Input height</param>
        /// <param name="outputWidth">Output width</param>
        /// <param name="outputHeight">Output height</param>
        private void OutputWidthHeight(Preset preset, int inputWidth, int inputHeight,
                                       out int outputWidth, out int outputHeight)
        {
            // Without a video section in the preset the input size passes through unchanged, with
            // no rounding or limits.
            if(preset.Video == null)
            {
                outputWidth = inputWidth;
                outputHeight = inputHeight;
                return;
            }

            // Both outputs start at 0, and they stay 0 for the dependent side when its input
            // dimension is 0.
            outputWidth = 0;
            outputHeight = 0;

            //init limits
            VideoCodec codecParam = ConverterSettings.Instance.CodecManager.VideoCodecByCodecSTR(
                    _selectedProfile.VideoCodecPreset(false, 1).CodecSTR);
            // Codec limits are read from the codec manager; the codec entry is dereferenced
            // directly here, unlike in OutputVideoBitrate.
            int frameMultiplicity = codecParam.FrameMultiplicity;
            int outMaxWidth = codecParam.MaxWidth;
            // A positive preset maximum replaces the codec maximum only when it is stricter.
            if (0 < preset.Video.FrameRect.Width.Max
                && preset.Video.FrameRect.Width.Max < outMaxWidth)
            {
                outMaxWidth = preset.Video.FrameRect.Width.Max;
            }

            int outMaxHeight = codecParam.MaxHeight;
            if (0 < preset.Video.FrameRect.Height.Max
                && preset.Video.FrameRect.Height.Max < outMaxHeight)
            {
                outMaxHeight = preset.Video.FrameRect.Height.Max;
            }


            // The minimum is the larger of the codec minimum and the preset minimum.
            int outMinWidth = codecParam.MinWidth;
            if (preset.Video.FrameRect.Width.Min > outMinWidth)
                outMinWidth = preset.Video.FrameRect.Width.Min;
            int outMinHeight = codecParam.MinHeight;
            if (preset.Video.FrameRect.Height.Min > outMinHeight)
                outMinHeight = preset.Video.FrameRect.Height.Min;


            // When the preset fixes both dimensions, each is rounded and limited on its own, and
            // the input aspect ratio is ignored.
            if (preset.Video.FrameRect.Width.Value > 0
                && preset.Video.FrameRect.Height.Value > 0)
            {
                outputWidth = SetMultiple(preset.Video.FrameRect.Width.Value, frameMultiplicity,
                                          outMaxWidth, outMinWidth);

                outputHeight = SetMultiple(preset.Video.FrameRect.Height.Value, frameMultiplicity,
                                           outMaxHeight, outMinHeight);
            }
            else if (preset.Video.FrameRect.Width.Value > 0)
            {
                // With only a preset width, the height follows the input aspect ratio. Example:
                // preset width 640 on 1920x1080 input gives 640 * 1080 / 1920 = 360, which with a
                // multiplicity of 16 rounds up to 368.
                outputWidth = SetMultiple(preset.Video.FrameRect.Width.Value, frameMultiplicity,
                                          outMaxWidth, outMinWidth);

                // The check guards the division; with an input width of 0 the height stays 0.
                if (inputWidth > 0)
                {
                    // The height is computed from the already rounded width, using integer
                    // division.
                    outputHeight = outputWidth * inputHeight / inputWidth;
                    outputHeight = SetMultiple(outputHeight, frameMultiplicity,
                                                     outMaxHeight, outMinHeight);
                }
            }
            else if (preset.Video.FrameRect.Height.Value > 0)
            {
                outputHeight = SetMultiple(preset.Video.FrameRect.Height.Value, frameMultiplicity,
                                           outMaxHeight, outMinHeight);

                if (inputHeight > 0)
                {
                    outputWidth = outputHeight * inputWidth / inputHeight;
                    outputWidth = SetMultiple(outputWidth, frameMultiplicity,
                                              outMaxWidth, outMinWidth);
                }
            }
            else
            {
                // With no preset size, the input width is rounded and limited, and the height is
                // rescaled from it to keep the aspect ratio.
                outputWidth = SetMultiple(inputWidth, frameMultiplicity,
                                          outMaxWidth, outMinWidth);

                if (inputWidth > 0)
                {
                    outputHeight = outputWidth * inputHeight / inputWidth;
                    outputHeight = SetMultiple(outputHeight, frameMultiplicity,
                                               outMaxHeight, outMinHeight);
                }
            }
        }

        /// <summary>
        /// Clamps the value to the positive max/min, then rounds it to a multiple of multiplicity;
        /// a multiplicity of 0 would make the modulo throw, so it must be positive.
        /// </summary>
        private static int SetMultiple(int inputValue, int multiplicity, int maxValue = 0, int minValue = 0)
        {
            //multiplicity of the maxValue
            if (0 < maxValue && maxValue < inputValue)
                inputValue = maxValue;
            if (0 < minValue && minValue > inputValue)
                inputValue = minValue;

            // Values that are already a multiple return after clamping alone.
            if (inputValue % multiplicity == 0)
                return inputValue;

            int outputValue;
            // A remainder of at least half the multiplicity rounds up. Example with 16: 1086 has
            // remainder 14, so it rounds up to 1088; 854 has remainder 6, so it rounds down to
            // 848.
            if (inputValue % multiplicity >= multiplicity / 2)
            {
                outputValue = inputValue + (multiplicity - inputValue % multiplicity);
                // If rounding up passes the maximum, the largest multiple not above the maximum is
                // used instead.
                if (outputValue > maxValue && maxValue > 0)
                    outputValue = maxValue - maxValue % multiplicity;
            }
            else
            {
                outputValue = inputValue - inputValue % multiplicity;
                // If rounding down falls under the minimum, the next multiple above the minimum is
                // used; a minimum that is already a multiple gets one full step added.
                if (outputValue < minValue && minValue > 0)
                    outputValue = minValue + (multiplicity - minValue % multiplicity);
            }
            return outputValue;
        }

        /// <summary>
        /// Chooses the output time base: the preset rate overrides the input when both of its parts
        /// are positive, then the rate is matched against the codec's supported list.
        /// </summary>
        private void OutputFrameRate(Preset preset, FrameRateStruct inputFrameRate,
                                     out FrameRateStruct outputFrameRate)
        {
            // A fresh struct is assigned first because the out parameter must be set on every
            // return path.
            outputFrameRate = new FrameRateStruct();
            if (preset.Video == null)
            {
                outputFrameRate.TimeDen = 0;
                outputFrameRate.TimeNum = 0;
                return;
            }

            // A preset rate with either part at 0 or less is ignored and the input rate is kept.
            if (preset.Video.FrameRate.Value.TimeDen > 0 && preset.Video.FrameRate.Value.TimeNum > 0)
            {
                inputFrameRate.TimeDen = preset.Video.FrameRate.Value.TimeDen;
                inputFrameRate.TimeNum = preset.Video.FrameRate.Value.TimeNum;
            }
            //if codec can encode with all framerate all value less or more
            //  change only if preset is set
            IList<FrameRateStruct> presFramerates = ConverterSettings.Instance.CodecManager.VideoCodecByCodecSTR(
                    _selectedProfile.VideoCodecPreset(false, 0).CodecSTR).FrameRates;
            // An empty list means the codec accepts any rate, so the chosen rate passes through
            // without the preset's min/max.
            if (presFramerates.Count == 0)
            {
                outputFrameRate.TimeDen = inputFrameRate.TimeDen;
                outputFrameRate.TimeNum = inputFrameRate.TimeNum;
                return;
            }

            // The static overload picks from the supported list within the preset's min/max.
            outputFrameRate = OutputFrameRate(presFramerates, inputFrameRate,
                                              preset.Video.FrameRate.Min, preset.Video.FrameRate.Max);
        }

        /// <summary>
        /// Calculate Output FrameRate
        /// </summary>
        /// <param name="possibleValues">List of posilble frame rates.</param>
        /// <param name="origValue">Original frame rate.</param>
        /// <param name="minValue">Min possible value.</param>
        /// <param name="maxValue">Max possible value.</param>
        /// <returns>Output frame rate value.</returns>
        private static FrameRateStruct OutputFrameRate(IList<FrameRateStruct> possibleValues,
                                                       FrameRateStruct origValue,
                                                       double minValue = 0, double maxValue = 0)
        {

            //no possible value - use orig value, but it is in limits
            if (possibleValues == null)
                return origValue;

            // Both null and empty lists return the requested rate unchanged.
            if (possibleValues.Count == 0)
                return origValue;
            // Sorting a copy keeps the codec manager's list in its stored order; the scan below
            // depends on the order FrameRateComparer gives.
            List<FrameRateStruct> sortedFrameRates = new List<FrameRateStruct>(possibleValues);//clone
            FrameRateComparer comparer = new FrameRateComparer();
            sortedFrameRates.Sort(comparer);
            var frameRate = new FrameRateStruct();

            // Starts from the first sorted entry, so a list whose every entry is above a positive
            // maximum yields that first entry.
            frameRate.TimeDen = sortedFrameRates.First().TimeDen;
            frameRate.TimeNum = sortedFrameRates.First().TimeNum;

            for (int i = 0; i < sortedFrameRates.Count; i++)
            {
                // Entries whose Quotient is below the minimum are skipped, and each such entry
                // resets the result to the requested rate.
                if (sortedFrameRates[i].Quotient < minValue)
                {
                    frameRate.TimeDen = origValue.TimeDen;
                    frameRate.TimeNum = origValue.TimeNum;
                    continue;
                }
                // With a positive maximum, the scan stops at the first entry above it, keeping the
                // last accepted entry.
                if (sortedFrameRates[i].Quotient > maxValue && maxValue > 0)
                    break;
                frameRate.TimeDen = sortedFrameRates[i].TimeDen;
                frameRate.TimeNum = sortedFrameRates[i].TimeNum;
                // Each accepted entry becomes the result; the scan stops on an exact match of the
                // requested numerator and denominator, or at the first entry whose Quotient
                // exceeds the requested one.
                if (sortedFrameRates[i].TimeDen == origValue.TimeDen && sortedFrameRates[i].TimeNum == origValue.TimeNum)
                        break;
                    if (sortedFrameRates[i].Quotient > origValue.Quotient)
                        break;
            }
            return frameRate;
        }

        /// <summary>
        /// Creates file format.
        /// </summary>
        /// <param name="sourceFormat">Input format.</param>
        /// <returns>FormatFile.</returns>
        private FormatFile GetFileFormat(FormatFile sourceFormat)
        {
            // Builds a new format rather than reusing the source's, so only the fields set here
            // reach the output.
            var fileFormat = new FormatFile();
            if (!string.IsNullOrWhiteSpace(_selectedPreset.FormatFile.Format))
                fileFormat.FormatBSTR = _selectedPreset.FormatFile.Format;
            // The comment tag is always set to a fixed text, whatever the source contains.
            fileFormat.Comment = "www.dravoto.com";
            // Tag fields are copied from the source only when a source format exists.
            if (sourceFormat != null)
            {
                fileFormat.Album = sourceFormat.Album;
                fileFormat.Artist = sourceFormat.Artist;
                fileFormat.Author = sourceFormat.Author;
                fileFormat.Title = sourceFormat.Title;
                fileFormat.Track = sourceFormat.Track;
                fileFormat.Year = sourceFormat.Year;
            }
            return fileFormat;
        }

        /// <summary>
        /// Returns an empty Preset rather than null when the name is blank, the lookup throws, or
        /// no preset has that name, so callers can always read its fields.
        /// </summary>
        private Preset GetPreset()
        {
            Preset preset;
            var key = _conversionTo.GetPresetKey();
            var presetName = _conversionTo.GetPresetName();
            // A blank name skips the lookup entirely.
            if(string.IsNullOrWhiteSpace(presetName))
                return new Preset();
            try
            {
                // The key selects a list of presets and Find picks the first one whose Name
                // matches exactly.
                preset = ConverterSettings.Instance.Presets[key].Find(pres => pres.Name == presetName);
            }
            catch (Exception)
            {
                Trace.WriteLine("Cannot get preset with selected key and description.");
                preset = new Preset();
            }
            // Find returns null when nothing matches, and that case also falls back to a new
            // Preset.
            return preset ?? new Preset();
        }

        /// <summary>
        /// Creates the converter COM object from its class ID and gives it a working folder.
        /// </summary>
        private void InitializeConverter()
        {
            _videoConverter = (FMVideoConverterLib.VideoConverter)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6CAED971-B10E-47D8-BF97-98F029BE2ED5")));
            // The temp folder is shared by every conversion; CreateDirectory does nothing if it
            // already exists.
            string tempDir = Path.Combine(Path.GetTempPath(), "TempVideoDownloader");
            Directory.CreateDirectory(tempDir);
            _videoConverter.SetTempDirectory(tempDir);
        }
        /// <summary>
        /// Set media source.
        /// </summary>
        private void SetMediaSource()
        {
            // Creates the media-source COM object from its class ID and opens the input file.
            _mediaSource = (FMMediaSourceLib.MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));
            var result = _mediaSource.Open(_filename);
            // A non-zero open result raises ErrorOccured without setting Error or throwing, so
            // setup continues and the source is still attached below.
            if(result != (int)ConverterError.None)
            {
                Trace.WriteLine("Cannot find file to convert");
                OnErrorOccured();
            }
            // Attaching the source to the converter is what lets later format and track calls
            // refer to the input.
            _videoConverter.SetSource(_mediaSource);
        }

        /// <summary>
        /// The timer is stopped too, so no progress events arrive while paused.
        /// </summary>
        public void Pause()
        {
            _videoConverter.Pause();
            _status = ConverterStatus.Paused;
            _convertTimer.Stop();
        }

        /// <summary>
        /// Resumes the convertion.
        /// </summary>
        public void Resume()
        {
            // Setting Converting here is what makes later timer ticks report progress.
            _videoConverter.Resume();
            _status = ConverterStatus.Converting;
            _convertTimer.Start();
        }

        /// <summary>
        /// Stops the conversion.
        /// </summary>
        public void Stop()
        {
            // A paused converter is resumed before Close.
            if(_status == ConverterStatus.Paused)
                _videoConverter.Resume();
            _convertTimer.Stop();
            _videoConverter.Close();
            _status = ConverterStatus.Stopped;
        }

        #region Converter Events

        /// <summary>
        /// Runs on each timer tick; exceptions are only traced, because nothing above a thread-pool
        /// timer callback would handle them.
        /// </summary>
        private void ConvertTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Ticks are ignored unless the status is Converting.
                if(_status != ConverterStatus.Converting)
                    return;
                var progress = _videoConverter.Progress;
                // A progress of -1 is treated as the end of conversion: polling stops and the
                // result is checked.
                if(progress == -1)
                {
                    _convertTimer.Stop();
                    // ConversionEnded is raised only if the output file exists; otherwise
                    // IsOutputFileExists has already raised ErrorOccured.
                    if(IsOutputFileExists())
                        OnConversionEnded();
                    return;
                }
                OnProgressChanged(progress);
            }
            catch(Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Checks the output path on disk and records ConversionFailed when nothing was written;
        /// setting Error also raises ErrorOccured.
        /// </summary>
        private bool IsOutputFileExists()
        {
            if (! File.Exists(_outFile))
            {
                Error = ConverterError.ConversionFailed;
                return false;
            }
            return true;
        }


        /// <summary>
        /// The handler receives the progress value as its sender argument, not the converter.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// The handler is copied to a local first so that an unsubscribe between the check and the
        /// call cannot leave a null delegate.
        /// </summary>
        private void OnProgressChanged(int progress)
        {
            var handler = ProgressChanged;
            if(handler != null)
            {
                // The int progress is boxed into the object parameter of the delegate.
                handler(progress);
            }
        }

        /// <summary>
        /// Raised from the Error setter, from SetMediaSource when opening fails, and from
        /// IsOutputFileExists through Error.
        /// </summary>
        public event ErrorOccuredEventHandler ErrorOccured;

        /// <summary>
        /// Public, so callers can raise the event themselves; the handler gets this converter as
        /// sender.
        /// </summary>
        public void OnErrorOccured()
        {
            var eventHandler = ErrorOccured;
            if(eventHandler != null)
                eventHandler(this);
        }

        /// <summary>
        /// Raised only from the timer callback after a progress of -1 and an existing output file.
        /// </summary>
        public event ConversionEndedEventHandler ConversionEnded;

        /// <summary>
        /// Public like OnErrorOccured; it uses the same local copy of the delegate before invoking
        /// it.
        /// </summary>
        public void OnConversionEnded()
        {
            var eventHandler = ConversionEnded;
            if(eventHandler != null)
                eventHandler(this);
        }

        #endregion

    }//class


}//namespace
