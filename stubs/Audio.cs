// Stand-in for the Unity engine's audio (AudioClip, AudioSource, AudioListener, Microphone): the playing sources are
// mixed in software at the time the frames have reached, and the listener reads that mix and its spectrum.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace UnityEngine
{
    /// <summary>Mono samples at a frequency.</summary>
    public class AudioClip : Object
    {
        internal float[] samples;
        internal int frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = new float[lengthSamples], frequency = frequency };
        }

        public void SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, samples, offsetSamples, data.Length);
        }
    }

    public enum FFTWindow
    {
        BlackmanHarris
    }

    public class AudioSource : Component
    {
        internal class Voice
        {
            public AudioClip clip;
            public double start;
            public float volume;
            public float pitch;
            public bool loop;

            public bool Ended => !loop && (Engine.audioTime - start) * clip.frequency * pitch >= clip.samples.Length;
        }

        internal readonly List<Voice> voices = new List<Voice>();
        Voice played;
        public AudioClip clip;
        public float pitch = 1;
        public bool loop;

        /// <summary>Plays the clip from its start, in place of the one this source played before.</summary>
        public void Play()
        {
            voices.Remove(played);
            played = Add(clip, 1, loop);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Add(clip, volumeScale, false);
        }

        Voice Add(AudioClip clip, float volume, bool loop)
        {
            voices.RemoveAll(v => v.Ended);
            Voice voice = new Voice { clip = clip, start = Engine.audioTime, volume = volume, pitch = pitch, loop = loop };
            voices.Add(voice);
            return voice;
        }
    }

    public static class AudioListener
    {
        const int outputRate = 44100;
        public static float volume = 1;

        /// <summary>The latest count samples of the mix of every playing source, scaled by the volume.</summary>
        static float[] Mix(int count)
        {
            float[] mix = new float[count];
            long end = (long)(Engine.audioTime * outputRate);
            foreach (AudioSource source in Engine.Live<AudioSource>())
            {
                foreach (AudioSource.Voice v in source.voices)
                {
                    for (int i = 0; i < count; i++)
                    {
                        double t = (double)(end - count + i) / outputRate - v.start;
                        long k = (long)(t * v.clip.frequency * v.pitch);
                        if (t >= 0 && (v.loop || k < v.clip.samples.Length))
                        {
                            mix[i] += v.clip.samples[k % v.clip.samples.Length] * v.volume * volume;
                        }
                    }
                }
            }
            return mix;
        }

        public static void GetOutputData(float[] samples, int channel)
        {
            Mix(samples.Length).CopyTo(samples, 0);
        }

        /// <summary>Magnitudes of the FFT of twice as many samples under the window, from 0 Hz to half the sample rate.</summary>
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            float[] mix = Mix(2 * samples.Length);
            double[] w = Window.BlackmanHarris(mix.Length);
            Complex[] x = mix.Select((m, i) => new Complex(m * w[i], 0)).ToArray();
            Fourier.Forward(x, FourierOptions.Matlab);
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (float)(x[i].Magnitude / mix.Length);
            }
        }
    }

    /// <summary>One device with no sound.</summary>
    public static class Microphone
    {
        static readonly Stopwatch clock = new Stopwatch();
        static AudioClip recording;
        public static readonly string[] devices = { "Stand-in microphone" };

        /// <summary>A silent clip of the asked length; its position counts samples since now by the wall clock.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            clock.Restart();
            return recording = AudioClip.Create(deviceName, lengthSec * frequency, 1, frequency, false);
        }

        public static int GetPosition(string deviceName)
        {
            return (int)(clock.Elapsed.TotalSeconds * recording.frequency % recording.samples.Length);
        }
    }
}
