/// <summary>
/// Groups option values into three nested value structs for graphics, sound and language, all held
/// in one struct. Since every level is a struct, a copy is independent, and changing a field on the
/// copy leaves the source untouched. Graphics mixes on/off flags, integer levels and indexes, float
/// distances and factors, and two enum choices. Sound holds float volumes and a chat-sound switch,
/// and Language holds a single string.
/// </summary>
public struct OptionsConfiguration
{
	public struct GraphicsContainer
	{
		public bool AntiAliasingOn;
		public bool BloomOn;
		public bool GodRaysOn;
		public bool MotionBlurOn;
		public bool SSAOOn;
		public bool PixelPerfectCanvas;
		public bool SoftParticles;
		public bool RealtimeReflectionProbes;
		public bool AnistropicFiltering;
		public bool Fullscreen;
		public int VSync;
		public int ShadowCascades;
		public int ShadowProjection;
		public int ShadowResolution;
		public int TextureResolution;
		public int MaxBlendWeights;
		public int MaxQueuedFrames;
		public int TreeShaderQuality;
		public int TerrainQuality;
		public int MaxPixelLights;
		public int DisplayIndex;
		public int Resolution;
		public int DynamicLODBudget;
		public float ShadowDistance;
		public float FoV;
		public float TreeBillboardDistance;
		public float TerrainDetailDensity;
		public float DynamicLODBias;
		public EUISize UISize;
		public ERenderingPath RenderingPath;
	}

	public struct SoundContainer
	{
		public float FXVolume;
		public float MasterVolume;
		public float VoiceChatVolume;
		public float MicrophoneVolume;
		public float MusicVolume;
		public bool EnableChatSounds;
	}

	public struct LanguageContainer
	{
		public string CurrentLanguage;
	}

	public GraphicsContainer Graphics;
	public SoundContainer Sound;
	public LanguageContainer Language;
}
