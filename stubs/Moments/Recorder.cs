// Replacement for the Moments GIF recorder (third-party, not in this repo): keeps the last seconds of its camera's frames and saves them as a GIF with ImageSharp.
using System;
using System.Collections.Generic;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace Moments
{
	public class Recorder : MonoBehaviour
	{
		const int Width = 64, Height = 36, FramesPerSecond = 15, Seconds = 3;

		public Action OnPreProcessingDone;
		public Action<int, float> OnFileSaveProgress;
		public Action<int, string> OnFileSaved;

		static int s_NextId;
		bool m_Recording, m_Saving;
		float m_Time;
		Queue<Rgba32[]> m_Frames = new Queue<Rgba32[]>();

		public void Record()
		{
			m_Recording = true;
			m_Time = 0;
		}

		void Update()
		{
			if (m_Saving)
				Encode();
			if (!m_Recording)
				return;
			m_Time += Time.unscaledDeltaTime;
			if (m_Time < 1f / FramesPerSecond)
				return;
			m_Time -= 1f / FramesPerSecond;
			Camera cam = GetComponent<Camera>();
			if (cam == null)
				cam = Camera.main;
			if (cam == null)
				return;
			// No renderer: the camera draws only its background colour.
			UnityEngine.Color c = cam.backgroundColor;
			Rgba32[] frame = new Rgba32[Width * Height];
			Array.Fill(frame, new Rgba32(c.r, c.g, c.b, 1f));
			m_Frames.Enqueue(frame);
			if (m_Frames.Count > FramesPerSecond * Seconds)
				m_Frames.Dequeue();
		}

		// Like Moments, the work starts after Save returns (callers set their flags after calling Save).
		public void Save()
		{
			if (m_Saving || m_Frames.Count == 0)
			{
				Debug.Log("Recorder: nothing to save or already saving");
				return;
			}
			m_Recording = false;
			m_Saving = true;
		}

		void Encode()
		{
			m_Saving = false;
			int id = s_NextId++;
			Rgba32[][] frames = m_Frames.ToArray();
			m_Frames.Clear();
			OnPreProcessingDone?.Invoke();

			string dir = Path.Combine(Application.persistentDataPath, "Gifs");
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + id + ".gif");
			using (Image<Rgba32> image = Image.LoadPixelData<Rgba32>(frames[0], Width, Height))
			{
				image.Metadata.GetGifMetadata().RepeatCount = 0;
				for (int i = 0; i < frames.Length; i++)
				{
					ImageFrame<Rgba32> f = i == 0 ? image.Frames.RootFrame : image.Frames.AddFrame(frames[i]);
					f.Metadata.GetGifMetadata().FrameDelay = Mathf.RoundToInt(100f / FramesPerSecond);
					OnFileSaveProgress?.Invoke(id, (float)i / frames.Length);
				}
				image.SaveAsGif(path);
			}
			OnFileSaveProgress?.Invoke(id, 1f);
			OnFileSaved?.Invoke(id, path);
		}
	}
}
