/*
 * Holds the state of an FFmpeg-based encoder: an output format context, codecs, streams, an
 * RGB-to-YUV scaler and picture buffers. Audio setup adds an AAC stream to the format context, so
 * oc must be set before it runs. A resolution change rebuilds the scaler, and the close and
 * dispose paths all end in Close.
 */
using System;
using System.Text;

namespace ZaldeZa.Codecs
{
    public unsafe partial class Encoder : IDisposable
    {
        private AVFormatContext* oc;
        private AVOutputFormat* fmt;
        private AVCodec* video_codec;
        private AVCodec* audio_codec;
        private void* video_mutex;

        private int width;
        private int height;
        private AVPixelFormat rgb_pixel;
        private AVPixelFormat yuv_pixel;
        private AVStream* video_stream;
        private SwsContext* rgb_to_yuv;
        private AVPicture* rgb_picture;
        private AVPicture* yuv_picture;
        private AVPicture* yuv_picture_temp;
        private int video_frame_buf_length;
        private int encode_width;
        private int encode_height;

        private int samples_per_frame;
        private int sample_rate;
        private int bits_per_sample;
        private int channels;

        private AVStream* audio_stream;
        public AVFrame* audio_frame;
        public byte* AudioFrame;
        public int AudioFrameLength;
        private int audio_frame_buf_length;

        private bool disposed = false;

        private void InitializeAudioStream()
        {
            audio_codec = Functions.avcodec_find_encoder(AVCodecID.AAC);
            // avformat_new_stream attaches the new stream to oc, so oc must already exist.
            audio_stream = Functions.avformat_new_stream(oc, audio_codec);
            var c = audio_stream->codec;
            c->codec_id = AVCodecID.AAC;
            c->codec_type = AVMediaType.AUDIO;
            c->sample_fmt = AVSampleFormat.S16;
            // Bit rate and sample rate are fixed here rather than taken from the sample_rate and
            // channels fields.
            c->bit_rate = 64000;
            c->sample_rate = 44100;
            c->channel_layout = 3; //stereo
            c->channels = 2;

        }

        private void CloseInternal()
        {
            Close();
        }

        private void CloseAll()
        {
            Close();
        }

        public void ChangeResolution(int width, int height)
        {
            this.width = width;
            this.height = height;
            // The old scaler is freed before being replaced. On the first call it is null, and
            // nothing is freed.
            if (rgb_to_yuv != null)
                Functions.sws_freeContext(rgb_to_yuv);
            // Only the source size changes; the target stays encode_width by encode_height, so
            // 1280x720 input still yields frames of the encode size.
            rgb_to_yuv = Functions.sws_getContext(width, height, rgb_pixel, encode_width, encode_height, yuv_pixel, 4, 0, 0, 0);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Both branches call Close, so the disposing flag does not change what is released.
            if (disposing)
                Close();
            else
            {
                Close();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
