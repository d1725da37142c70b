/*
 * Sets up FFmpeg decoders for H.264 video, AAC audio and MP3 audio, and keeps an RGB frame whose
 * buffer matches the video's current size. The constructor opens all three decoders, then update
 * rebuilds the scaler and RGB frame whenever the video context reports new dimensions. Callers
 * read decoded data through raw pointer properties, and Close releases native resources once.
 */
using System;
using System.Runtime.InteropServices;

using FFmpeg;

namespace ZaldeZa.Codecs
{
	public unsafe partial class Decoder
	{
		/// <summary>
		/// Cached dimensions from the last rebuild; a mismatch with vdc makes update reallocate.
		/// </summary>
		int width;
		int height;
		int pixelsize;
		AVPixelFormat yuv_pixel;
		AVPixelFormat rgb_pixel;

		AVCodecContext* vdc;
		AVCodec* vc;
		AVFrame* rgb;
		SwsContext* yuv_to_rgb;

		AVCodecContext* adc;
		AVCodec* ac;

		AVCodecContext* mp3adc;
		AVCodec* mp3ac;

		byte* audioframe;
		int audioframesize;

		AVFrame* decoded_frame;
		SwrContext* audioSwrContext;

		bool disposed;

		void OpenAV()
		{
			avcodec.avcodec_register_all();
		}

		void OpenVideo()
		{
			rgb = null;
			vc = avcodec.avcodec_find_decoder(AVCodecID.AV_CODEC_ID_H264);
			vdc = avcodec.avcodec_alloc_context3(vc);

			// The truncated flag is set only when the decoder advertises the matching capability.
			if ((vc->capabilities & avcodec.CODEC_CAP_TRUNCATED) != 0)
			{
				vdc->flags |= avcodec.CODEC_FLAG_TRUNCATED; /* we do not send complete frames */
			}

			avcodec.avcodec_open2(vdc, vc, null);
		}

		void update()
		{
			if (vdc != null)
			{
				// Rebuilds on the first call, while rgb and the scaler are null, or on any size
				// change, such as 1280x720 becoming 1920x1080.
				if (yuv_to_rgb == null || rgb == null || vdc->width != width || vdc->height != height)
				{
					if (yuv_to_rgb != null)
					{
						swscale.sws_freeContext(yuv_to_rgb);
					}

					if (rgb != null)
					{
						// The pixel block is ours, not the frame's, so it is freed first.
						Marshal.FreeHGlobal((IntPtr)rgb->data0);
						avutil.av_free(rgb);
					}

					width = vdc->width;
					height = vdc->height;

					// avpicture_fill points the frame's planes into this HGlobal block instead of
					// allocating, so freeing goes through Marshal.
					int num_bytes = avcodec.avpicture_get_size(rgb_pixel, width, height);
					rgb = avcodec.av_frame_alloc();
					byte* rgb_buf = (byte*)Marshal.AllocHGlobal(num_bytes).ToPointer();
					avcodec.avpicture_fill((AVPicture*)rgb, rgb_buf, rgb_pixel, width, height);
					yuv_to_rgb = swscale.sws_getContext(width, height, yuv_pixel, width, height, rgb_pixel, swscale.SWS_BILINEAR, null, null, null);
				}
			}
		}

		void OpenAudio()
		{
			audioSwrContext = null;
			decoded_frame = null;

			ac = avcodec.avcodec_find_decoder(AVCodecID.AV_CODEC_ID_AAC);
			adc = avcodec.avcodec_alloc_context3(ac);
			avcodec.avcodec_open2(adc, ac, null);

			// Fixed-size output buffer, reported to callers through AudioFrameSize.
			audioframesize = 12900;
			audioframe = (byte*)Marshal.AllocHGlobal(audioframesize).ToPointer();
		}

		void CloseAudio()
		{
			avcodec.avcodec_close(adc);
			avcodec.avcodec_close(mp3adc);

			Marshal.FreeHGlobal((IntPtr)audioframe);
		}

		void OpenMp3Decode()
		{
			audioSwrContext = null;
			decoded_frame = null;

			mp3ac = avcodec.avcodec_find_decoder(AVCodecID.AV_CODEC_ID_MP3);
			mp3adc = avcodec.avcodec_alloc_context3(mp3ac);
			avcodec.avcodec_open2(mp3adc, mp3ac, null);
		}

		public Decoder(int pixelsize)
		{
			this.pixelsize = pixelsize;
			rgb_pixel = PixelSize_To_RGB(pixelsize);
			yuv_pixel = AVPixelFormat.AV_PIX_FMT_YUV420P;

			avcodec.avcodec_register_all();
			OpenVideo();
			OpenAudio();
			OpenMp3Decode();
		}

		public short Channels
		{
			get
			{
				return (short)adc->channels;
			}
		}

		public int SamplesPerSecond
		{
			get
			{
				return adc->sample_rate;
			}
		}

		public short BitsPerSample
		{
			get
			{
				// Always 16, whatever sample format the codec context holds.
				return 16;
			}
		}

		public byte* AudioFrame
		{
			get
			{
				return audioframe;
			}
		}

		public int AudioFrameSize
		{
			get
			{
				return audioframesize;
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
		}

		public byte* VideoFrame
		{
			get
			{
				// Needs update to have run once, since rgb starts null, and the pointer changes
				// after every resize.
				return rgb->data0;
			}
		}

		public int VideoFrameSize
		{
			get
			{
				// Row stride times rows, so any row padding is counted.
				return rgb->linesize0 * height;
			}
		}

		public void Close()
		{
			// The disposed flag makes repeated calls do nothing.
			if (!disposed)
			{
				CloseVideo();

				avcodec.avcodec_close(adc);
				avcodec.avcodec_close(mp3adc);

				Marshal.FreeHGlobal((IntPtr)audioframe);

				disposed = true;
			}
		}
	}
}
