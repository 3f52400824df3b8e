// Stands in for UnityEngine.ParticleSystem: play state and settings only, no particles are simulated.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Holds only a constant, unlike Unity's, which can also hold curves or a random range
        /// between two values.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        /// <summary>
        /// Holds a single color only, unlike Unity's, which can also hold gradients and random
        /// ranges.
        /// </summary>
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        // Like Unity's module: a view whose setters write to the owning system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value.constant; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constant; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value.constant; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
        }

        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float simulationSpeed { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public MainModule main => new MainModule(this);

        [NonSerialized] bool playing, paused;
        [NonSerialized] int? lastTick, lastCommand;
        public float time { get; set; }
        // Not Unity's meaning of a live count: the particles emitted since the last Clear.
        [NonSerialized] public int particleCount;
        public bool isPlaying => playing;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused;

        ParticleSystem[] Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        void Mark() => lastCommand = Time.frameCount;

        // Does nothing on an inactive object, as in Unity.
        public void Play(bool withChildren = true)
        {
            foreach (var p in Targets(withChildren))
                if (p.gameObject.activeInHierarchy) { if (!p.playing) p.time = 0f; p.playing = true; p.paused = false; p.Mark(); }
        }
        public void Stop(bool withChildren = true)
        {
            foreach (var p in Targets(withChildren)) { p.playing = false; p.paused = false; p.time = 0f; p.Mark(); }
        }
        public void Pause(bool withChildren = true)
        {
            foreach (var p in Targets(withChildren)) if (p.playing) { p.playing = false; p.paused = true; p.Mark(); }
        }
        public void Clear(bool withChildren = true)
        {
            foreach (var p in Targets(withChildren)) p.particleCount = 0;
        }
        public void Emit(int count) => particleCount += count;
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var p in Targets(withChildren)) { p.time = restart ? t : p.time + t; p.playing = false; p.paused = true; p.Mark(); }
        }

        // Once a frame while active. The first tick after being inactive is an activation: the
        // system plays if playOnAwake (else stays stopped), unless it was told otherwise since.
        internal override void EngineTick()
        {
            int now = Time.frameCount;
            if (lastTick == null || now - lastTick.Value > 1)
                if (!(lastCommand.HasValue && (lastTick == null || lastCommand.Value > lastTick.Value)))
                { playing = playOnAwake; paused = false; time = 0f; if (!playing) particleCount = 0; }
            lastTick = now;
            if (!playing) return;
            time += Time.deltaTime * simulationSpeed;
            if (loop) { if (duration > 0f && time >= duration) time %= duration; }
            else if (time >= duration + startLifetime) { playing = false; time = 0f; }
        }
    }
}
