// Stand-in for UnityEngine.ParticleSystem and its modules (Unity engine, absent here): holds settings and a plain particle list that ages with Time; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local,
        World
    }

    public enum ParticleSystemShapeType
    {
        Sphere,
        SphereShell,
        Hemisphere,
        HemisphereShell,
        Cone,
        Box,
        Mesh,
        ConeShell,
        ConeVolume,
        ConeVolumeShell,
        Circle,
        CircleEdge,
        SingleSidedEdge,
        MeshRenderer,
        SkinnedMeshRenderer
    }

    public class ParticleSystem : Component
    {
        private readonly List<Particle> _particles = new List<Particle>();
        private float _lastAged = -1f;
        private float _playStart;
        private bool _playing;
        private float _emissionRate = 10f;
        private bool _emissionEnabled = true;
        private ParticleSystemShapeType _shapeType = ParticleSystemShapeType.Cone;
        private Vector3 _box = Vector3.one;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public ParticleSystemSimulationSpace simulationSpace { get; set; } = ParticleSystemSimulationSpace.Local;

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public bool isPlaying
        {
            get
            {
                if (_playing && !loop && Time.time > _playStart + duration + startLifetime)
                {
                    _playing = false;
                }
                return _playing;
            }
        }

        public int particleCount
        {
            get
            {
                Age();
                return _particles.Count;
            }
        }

        /// <summary>
        /// Play only sets the playing flag and start time, so nothing is emitted over time and
        /// emission.rate has no effect here, unlike Unity, where a playing system keeps emitting
        /// particles at its emission rate.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (!system._playing)
                {
                    system._playing = true;
                    system._playStart = Time.time;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = false;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._particles.Clear();
            }
        }

        public void Emit(int count)
        {
            // Every particle from this overload starts at one point and moves straight along
            // forward, and the shape module is ignored, unlike Unity, which places and aims each
            // emitted particle by the shape settings.
            Vector3 origin = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            Vector3 direction = simulationSpace == ParticleSystemSimulationSpace.World ? transform.forward : Vector3.forward;
            for (int i = 0; i < count; i++)
            {
                Add(new Particle
                {
                    position = origin,
                    velocity = direction * startSpeed,
                    startLifetime = startLifetime,
                    remainingLifetime = startLifetime,
                    startSize = startSize,
                    startColor = startColor
                });
            }
        }

        /// <summary>
        /// EmitParams fields that are not set count as zero here, so a particle without a
        /// startLifetime is removed at the next aging step, unlike Unity, where unset fields take
        /// the system's own start values.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Add(new Particle
                {
                    position = emitParams.position,
                    velocity = emitParams.velocity,
                    startLifetime = emitParams.startLifetime,
                    remainingLifetime = emitParams.startLifetime,
                    startSize = emitParams.startSize,
                    startColor = emitParams.startColor
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            Age();
            int count = System.Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Age();
            _particles.Clear();
            for (int i = 0; i < size && i < particles.Length && i < maxParticles; i++)
            {
                _particles.Add(particles[i]);
            }
        }

        private void Add(Particle particle)
        {
            Age();
            if (_particles.Count < maxParticles)
            {
                _particles.Add(particle);
            }
        }

        private void Age()
        {
            float now = Time.time;
            float delta = _lastAged < 0f ? 0f : now - _lastAged;
            _lastAged = now;
            if (delta <= 0f)
            {
                return;
            }
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle particle = _particles[i];
                particle.remainingLifetime -= delta;
                particle.position += particle.velocity * delta;
                if (particle.remainingLifetime <= 0f)
                {
                    _particles.RemoveAt(i);
                }
                else
                {
                    _particles[i] = particle;
                }
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        /// <summary>
        /// This stub keeps only a constant, unlike Unity's MinMaxCurve, which also has curve and
        /// random-between-two modes.
        /// </summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMax = constant;
            }

            public float constantMax { get; set; }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return new MinMaxCurve(_system._emissionRate); }
                set { _system._emissionRate = value.constantMax; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public ParticleSystemShapeType shapeType
            {
                get { return _system._shapeType; }
                set { _system._shapeType = value; }
            }

            public Vector3 box
            {
                get { return _system._box; }
                set { _system._box = value; }
            }
        }
    }
}
