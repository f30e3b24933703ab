/*
 * Holds the game's options and pushes them into storage and the engine. Start loads every key from
 * ConfigurationManager, using the default configuration for missing keys, restores any stored
 * input maps, then applies the result through Invalidated. Start then writes the merged values
 * back and sets the audio mixer volumes. Invalidated first raises OnInvalidated for listeners and
 * then applies quality, display, language and vehicle LOD settings. SetNewConfiguration runs the
 * same store and apply steps for options chosen at run time.
 */
using UnityEngine;
using System.Collections;
public class OptionsManager : Singleton<OptionsManager>
{
	/// <summary>
	/// OnInvalidated is created here, so listeners can subscribe before any options are loaded and
	/// the null check in Invalidated passes.
	/// </summary>
	private OptionsManager()
	{
		OnInvalidated = new ConfigurationAction();
	}
	private OptionsConfiguration _currentOptions;
	
	/// <summary>
	/// Null until Start has run.
	/// </summary>
	public OptionsConfiguration CurrentOptions
	{
		get
		{
			return _currentOptions;
		}
	}
	
	public delegate void OnLanguageChangedEvent(string lang);
	public ControlMappingQuery ControlMappingQuery;
	public UnityEngine.Audio.AudioMixer Mixer;
	
	public ConfigurationAction OnInvalidated;
	
	/// <summary>
	/// Raised with the new language name before the localization manager switches to it.
	/// </summary>
	public OnLanguageChangedEvent OnLanguageChanged;
	
	/// <summary>
	/// Awake runs before Start, so the mapping query exists and its Clear is subscribed before the
	/// first load can change the language.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		ControlMappingQuery = new ControlMappingQuery();
		OnLanguageChanged += ControlMappingQuery.Clear;
	}

	void OnOptionsInvalidated(OptionsConfiguration newOptions)
	{
		// ShadowResolution is used as the quality level index, and setting a level resets the
		// whole preset, so the lines after this must come after it or they would be overwritten.
		QualitySettings.SetQualityLevel(newOptions.Graphics.ShadowResolution);
		QualitySettings.anisotropicFiltering = newOptions.Graphics.AnistropicFiltering ? AnisotropicFiltering.ForceEnable : AnisotropicFiltering.Disable;
		// The stored value is one above the engine's: the default of 1 gives 0.
		QualitySettings.maxQueuedFrames = newOptions.Graphics.MaxQueuedFrames - 1;
		// The stored value is doubled: the default of 2 gives 4 cascades.
		QualitySettings.shadowCascades = newOptions.Graphics.ShadowCascades * 2;
		QualitySettings.shadowDistance = newOptions.Graphics.ShadowDistance;
		// 0 means StableFit, and any other value means CloseFit.
		QualitySettings.shadowProjection = newOptions.Graphics.ShadowProjection == 0 ? ShadowProjection.StableFit : ShadowProjection.CloseFit;
		
		// The stored index refers to the filtered list from GetResolutions, and an out-of-range
		// index such as the default -1 picks its last entry.
		Resolution newRes = GetResolution(newOptions.Graphics.Resolution);
		SetResolution(newRes, newOptions.Graphics.Fullscreen);
		
		// 0 selects four bones, 1 selects two, and any other value selects one.
		switch (newOptions.Graphics.MaxBlendWeights)
		{
		case 0:		
			QualitySettings.blendWeights = BlendWeights.FourBones;
			break;
		case 1:
			QualitySettings.blendWeights =BlendWeights.TwoBones;
			break;
		default:
			QualitySettings.blendWeights =  BlendWeights.OneBone;
			break;
		}
		
		QualitySettings.realtimeReflectionProbes = newOptions.Graphics.RealtimeReflectionProbes;
		QualitySettings.softVegetation =  newOptions.Graphics.SoftParticles;
		QualitySettings.masterTextureLimit = newOptions.Graphics.TextureResolution;
		QualitySettings.vSyncCount = newOptions.Graphics.VSync;
		
		QualitySettings.pixelLightCount = newOptions.Graphics.MaxPixelLights;
		
		string lang = newOptions.Language.CurrentLanguage;
		
		// The language is switched only when it differs and the localization manager knows it;
		// otherwise a warning is logged and the current language stays.
		if (lang != I2.Loc.LocalizationManager.CurrentLanguage)
		{
			if (I2.Loc.LocalizationManager.HasLanguage(lang, true, true))
			{
				// Through the handler added in Awake, this clears the cached control mapping text
				// before the new language takes effect.
				OnLanguageChanged(lang);
				I2.Loc.LocalizationManager.CurrentLanguage = lang;
			}
			else
				Debug.LogWarning(string.Format("Language \"{0}\" is not supported.", lang));
		}
		
		// PlayerOwnerLODManager reads the budget and bias only in its Awake, so later changes have
		// to be pushed into the focused player's instance here.
		if (GameManager.Instance.FocusedPlayer != null)
		{
			PlayerOwnerLODManager lod = GameManager.Instance.FocusedPlayer.GetComponent<PlayerOwnerLODManager>();
			
			if (lod != null)
			{
				lod.Budget = newOptions.Graphics.DynamicLODBudget;
				lod.HighLODBias = newOptions.Graphics.DynamicLODBias;
			}
		}
		
		// Cleared on every apply, not only on a language change.
		ControlMappingQuery.Clear(string.Empty);
	}
	
	/// <summary>
	/// Keeps only modes of at least 1024 by 768. It walks backwards so RemoveAt does not shift
	/// entries still to be checked. For example, 800x600 and 1280x720 are dropped, since 720 is
	/// under 768, while 1024x768 stays.
	/// </summary>
	public static Resolution[] GetResolutions()
	{
		System.Collections.Generic.List<Resolution> r = new System.Collections.Generic.List<Resolution>(Screen.resolutions);
		
		for (int i = r.Count -1; i >= 0; i--)
		{
			if (r[i].width >= 1024 && r[i].height >= 768)
				continue;
			
			r.RemoveAt(i);
		}
		
		return r.ToArray();
	}
	
	/// <summary>
	/// Indexes the freshly filtered list, so a stored index depends on which modes the current
	/// screen offers.
	/// </summary>
	static Resolution GetResolution(int index)
	{
		Resolution[] r = GetResolutions();
		
		if (index < 0 || index > r.Length-1)
		{
			index = r.Length-1;
		}
		
		return r[index];
	}
	
	/// <summary>
	/// The monitor preference is only logged here. The change runs as a coroutine over the next
	/// frames, so this returns before the new resolution is in place.
	/// </summary>
	void SetResolution(Resolution r, bool full)
	{
		Debug.Log(string.Format(
			"setting res to width:{0}, height:{1}, fullscreen:{2},displayIndex:{3}", r.width, r.height,full,ConfigurationManager.GetInt("UnitySelectMonitor", 0)));
		
		StartCoroutine(ForceDisplayChange(r,full));

	}
	
	private IEnumerator ForceDisplayChange(Resolution r, bool full)
	{
		//if changing res to fullscreen, set the window size to minimum first
		if (full)
		{
			Screen.SetResolution(1,1, !full);
		}
		
		// The cursor lock is released during the change and restored at the end, two frames later.
		CursorLockMode state = Cursor.lockState;
		
		Cursor.lockState = CursorLockMode.None;
		
		// Each yield waits one frame, so each SetResolution call takes effect before the next
		// step.
		yield return null;
		
		// Both sides are raised to at least 1024 by 768, whatever resolution was passed in.
		Screen.SetResolution(System.Math.Max(r.width,1024), System.Math.Max(r.height,768),full);
		
		yield return null;
		
		Cursor.lockState = state;
		
	}
	
	/// <summary>
	/// Order: translations load first because applying the options checks and switches the
	/// language. Then the options load and apply. Then every key is written back, so storage holds
	/// a full set, and the mixer volumes are set.
	/// </summary>
	void Start()
	{
		LocalizationUtilities.LoadTranslationsFromFile();
		// An out argument aliases the field, so _currentOptions is already filled when
		// LoadFromPrefs calls Invalidated at its end.
		LoadFromPrefs(out _currentOptions);
		
		CommitConfiguration(_currentOptions);
	}
	
	void LoadFromPrefs(out OptionsConfiguration config)
	{
		OptionsConfiguration def = GetDefaultOptionsConfiguration();
		
		config = new OptionsConfiguration();
		
		// Booleans are stored as 0 or 1 ints, and each read falls back to the matching default
		// value.
		config.Graphics = new OptionsConfiguration.GraphicsContainer()
		{
			FoV = ConfigurationManager.GetFloat("HWConfig_FoV", def.Graphics.FoV),
			AntiAliasingOn = int2bool(ConfigurationManager.GetInt("HWConfig_AAOn", bool2int(def.Graphics.AntiAliasingOn))),
			BloomOn	= int2bool(ConfigurationManager.GetInt("HWConfig_BloomOn", bool2int(def.Graphics.BloomOn))),
			GodRaysOn =	int2bool(ConfigurationManager.GetInt("HWConfig_GodRaysOn", bool2int(def.Graphics.GodRaysOn))),
			MotionBlurOn = int2bool(ConfigurationManager.GetInt("HWConfig_MotionBlurOn", bool2int(def.Graphics.MotionBlurOn))),
			SSAOOn	 = int2bool(ConfigurationManager.GetInt("HWConfig_SSAOOn", bool2int(def.Graphics.SSAOOn))),
			VSync = ConfigurationManager.GetInt("HWConfig_VSync", def.Graphics.VSync),
			PixelPerfectCanvas = int2bool(ConfigurationManager.GetInt("HWConfig_PixelPerfectCanvas", bool2int(def.Graphics.PixelPerfectCanvas))),	
			ShadowDistance = ConfigurationManager.GetFloat("HWConfig_ShadowDistance", def.Graphics.ShadowDistance),
			ShadowCascades = ConfigurationManager.GetInt("HWConfig_ShadowCascades", def.Graphics.ShadowCascades),
			ShadowProjection = ConfigurationManager.GetInt("HWConfig_ShadowProjection", def.Graphics.ShadowProjection),
			ShadowResolution =ConfigurationManager.GetInt("HWConfig_ShadowResolution",def.Graphics.ShadowResolution),
			SoftParticles = int2bool(ConfigurationManager.GetInt("HWConfig_SoftParticles", bool2int(def.Graphics.SoftParticles))),
			TextureResolution = ConfigurationManager.GetInt("HWConfig_TextureResolution", def.Graphics.TextureResolution),
			TreeBillboardDistance = ConfigurationManager.GetFloat("HWConfig_TreeBillboardDistance", def.Graphics.TreeBillboardDistance),
			MaxBlendWeights = ConfigurationManager.GetInt("HWConfig_MaxBlendWeights", def.Graphics.MaxBlendWeights),
			RealtimeReflectionProbes = int2bool(ConfigurationManager.GetInt("HWConfig_RealtimeReflectionProbes", bool2int(def.Graphics.RealtimeReflectionProbes))),
			MaxQueuedFrames = ConfigurationManager.GetInt("HWConfig_MaxQueuedFrames", def.Graphics.MaxQueuedFrames),
			AnistropicFiltering = int2bool(ConfigurationManager.GetInt("HWConfig_AnistropicFiltering", bool2int(def.Graphics.AnistropicFiltering))),
			TreeShaderQuality = ConfigurationManager.GetInt("HWConfig_TreeShaderQuality", def.Graphics.TreeShaderQuality),
			TerrainQuality = ConfigurationManager.GetInt("HWConfig_TerrainQuality", def.Graphics.TerrainQuality),
			MaxPixelLights = ConfigurationManager.GetInt("HWConfig_MaxPixelLights", def.Graphics.MaxPixelLights),
			DisplayIndex = ConfigurationManager.GetInt("UnitySelectMonitor", def.Graphics.DisplayIndex),
			Fullscreen = int2bool(ConfigurationManager.GetInt("HWConfig_Fullscreen", bool2int(def.Graphics.Fullscreen))),
			Resolution = ConfigurationManager.GetInt("HWConfig_Resolution", def.Graphics.Resolution),	
			UISize = (EUISize)ConfigurationManager.GetInt("HWConfig_UISize",(int)def.Graphics.UISize),
			TerrainDetailDensity = ConfigurationManager.GetFloat("HWConfig_TerrainDetailDensity",def.Graphics.TerrainDetailDensity),
			RenderingPath = (ERenderingPath)ConfigurationManager.GetInt("HWConfig_RenderingPath",(int)def.Graphics.RenderingPath),
			DynamicLODBudget = ConfigurationManager.GetInt("HWConfig_DynamicLODBudget",def.Graphics.DynamicLODBudget),
			DynamicLODBias = ConfigurationManager.GetFloat("HWConfig_DynamicLODBias",def.Graphics.DynamicLODBias)
		};
		
		// EnableChatSounds is read from and written to the HWConfig_DisableChatSounds key, with 1
		// meaning enabled in both directions.
		config.Sound = new OptionsConfiguration.SoundContainer()
		{
			FXVolume = ConfigurationManager.GetFloat("HWConfig_FXVolume", def.Sound.FXVolume),
			MasterVolume = ConfigurationManager.GetFloat("HWConfig_MasterVolume", def.Sound.MasterVolume),
			VoiceChatVolume = ConfigurationManager.GetFloat("HWConfig_VoiceChatVolume", def.Sound.VoiceChatVolume),
			MicrophoneVolume = ConfigurationManager.GetFloat("HWConfig_MicrophoneVolume", def.Sound.MicrophoneVolume),
			MusicVolume	= ConfigurationManager.GetFloat("HWConfig_MusicVolume", def.Sound.MusicVolume),
			EnableChatSounds = int2bool(ConfigurationManager.GetInt("HWConfig_DisableChatSounds", bool2int(def.Sound.EnableChatSounds))),
		};
		
		config.Language = new OptionsConfiguration.LanguageContainer()
		{	CurrentLanguage = ConfigurationManager.GetString("HWConfig_Language", def.Language.CurrentLanguage), };
		
		// Stored input settings are imported only when their key exists, so otherwise the input
		// library's own maps stay in place.
		if (ConfigurationManager.HasKey("HWConfig_InputBehaviour"))
			Rewired.ReInput.mapping.GetInputBehavior(0,0).ImportXmlString(ConfigurationManager.GetString("HWConfig_InputBehaviour", string.Empty));
		
		
		if (ConfigurationManager.HasKey("HWConfig_KeyboardMapping"))
		{
			// Existing maps are cleared first, so the stored XML replaces them instead of adding
			// to them.
			GameManager.Instance.CurrentPlayerInput.controllers.maps.ClearMaps(Rewired.ControllerType.Keyboard, true);
			GameManager.Instance.CurrentPlayerInput.controllers.maps.AddMapFromXml<Rewired.KeyboardMap>(0, ConfigurationManager.GetString("HWConfig_KeyboardMapping",string.Empty));
		}
		
		if (ConfigurationManager.HasKey("HWConfig_MouseMapping"))
		{
			GameManager.Instance.CurrentPlayerInput.controllers.maps.ClearMaps(Rewired.ControllerType.Mouse, true);	
			GameManager.Instance.CurrentPlayerInput.controllers.maps.AddMapFromXml<Rewired.MouseMap>(0, ConfigurationManager.GetString("HWConfig_MouseMapping",string.Empty));
		}

		// Applies the loaded options before Start writes them back and sets the mixer.
		Invalidated();
	}
	
	/// <summary>
	/// Persists every field and then sets the mixer. Volumes reach the mixer only here and not in
	/// Invalidated, so a path that changes volumes must go through this method.
	/// </summary>
	void CommitConfiguration(OptionsConfiguration config)
	{
		ConfigurationManager.SetInt("HWConfig_AAOn", bool2int(config.Graphics.AntiAliasingOn));
		
		ConfigurationManager.SetInt("HWConfig_BloomOn", bool2int(config.Graphics.BloomOn));
		
		ConfigurationManager.SetInt("HWConfig_GodRaysOn", bool2int(config.Graphics.GodRaysOn));
		
		ConfigurationManager.SetInt("HWConfig_MotionBlurOn", bool2int(config.Graphics.MotionBlurOn));
		
		ConfigurationManager.SetInt("HWConfig_SSAOOn", bool2int(config.Graphics.SSAOOn));
		
		ConfigurationManager.SetInt("HWConfig_VSync", config.Graphics.VSync);
		
		ConfigurationManager.SetInt("HWConfig_PixelPerfectCanvas", bool2int(config.Graphics.PixelPerfectCanvas));
		
		ConfigurationManager.SetInt("HWConfig_SoftParticles", bool2int(config.Graphics.SoftParticles));
		
		ConfigurationManager.SetInt("HWConfig_RealtimeReflectionProbes", bool2int(config.Graphics.RealtimeReflectionProbes));
		
		ConfigurationManager.SetInt("HWConfig_AnistropicFiltering", bool2int(config.Graphics.AnistropicFiltering));
		
		
		ConfigurationManager.SetFloat("HWConfig_ShadowDistance", config.Graphics.ShadowDistance);
		
		ConfigurationManager.SetFloat("HWConfig_FoV", config.Graphics.FoV);
		
		ConfigurationManager.SetFloat("HWConfig_ShadowProjection", config.Graphics.ShadowProjection);
		
		ConfigurationManager.SetFloat("HWConfig_TreeBillboardDistance", config.Graphics.TreeBillboardDistance);
		
		ConfigurationManager.SetInt("HWConfig_TextureResolution", config.Graphics.TextureResolution);
		
		ConfigurationManager.SetInt("HWConfig_MaxBlendWeights", config.Graphics.MaxBlendWeights);
		
		ConfigurationManager.SetInt("HWConfig_MaxQueuedFrames", config.Graphics.MaxQueuedFrames);
		
		ConfigurationManager.SetInt("HWConfig_TreeShaderQuality", config.Graphics.TreeShaderQuality);
		
		ConfigurationManager.SetInt("HWConfig_TerrainQuality", config.Graphics.TerrainQuality);
		
		ConfigurationManager.SetInt("HWConfig_MaxPixelLights", config.Graphics.MaxPixelLights);
		
		ConfigurationManager.SetInt("HWConfig_ShadowCascades", config.Graphics.ShadowCascades);
		
		ConfigurationManager.SetInt("HWConfig_ShadowResolution", config.Graphics.ShadowResolution);
		
		ConfigurationManager.SetInt("UnitySelectMonitor", config.Graphics.DisplayIndex);
		
		ConfigurationManager.SetInt("HWConfig_Fullscreen", bool2int(config.Graphics.Fullscreen));
		
		ConfigurationManager.SetInt("HWConfig_Resolution", config.Graphics.Resolution);
		
		ConfigurationManager.SetInt("HWConfig_UISize", (int)config.Graphics.UISize);
		
		ConfigurationManager.SetFloat("HWConfig_TerrainDetailDensity", config.Graphics.TerrainDetailDensity);
		
		ConfigurationManager.SetInt("HWConfig_RenderingPath", (int)config.Graphics.RenderingPath);
		ConfigurationManager.SetInt("HWConfig_DynamicLODBudget", config.Graphics.DynamicLODBudget);
		ConfigurationManager.SetFloat("HWConfig_DynamicLODBias", config.Graphics.DynamicLODBias);
		
		ConfigurationManager.SetFloat("HWConfig_FXVolume", config.Sound.FXVolume);
		
		ConfigurationManager.SetFloat("HWConfig_MasterVolume", config.Sound.MasterVolume);
		
		ConfigurationManager.SetFloat("HWConfig_MicrophoneVolume", config.Sound.MicrophoneVolume);

		ConfigurationManager.SetFloat("HWConfig_VoiceChatVolume", config.Sound.VoiceChatVolume);

		ConfigurationManager.SetFloat("HWConfig_MusicVolume", config.Sound.MusicVolume);
		
		ConfigurationManager.SetInt("HWConfig_DisableChatSounds", bool2int(config.Sound.EnableChatSounds));
		
		// Volumes are kept as 0 to 100 settings and turned into decibel attenuation for the
		// exposed mixer parameters.
		Mixer.SetFloat("SFX", ConvertToAttenuation(config.Sound.FXVolume));
		
		Mixer.SetFloat("Master", ConvertToAttenuation(config.Sound.MasterVolume));
		
		// Voice is set 5 dB above the attenuation that the same setting gives the other channels.
		Mixer.SetFloat("Voice", ConvertToAttenuation(config.Sound.VoiceChatVolume) + 5 );
		
		Mixer.SetFloat("Music", ConvertToAttenuation(config.Sound.MusicVolume));
		
		ConfigurationManager.SetString("HWConfig_Language", config.Language.CurrentLanguage);

	}
	
	/// <summary>
	/// Listeners run before the engine settings are applied. An exception is logged and rethrown,
	/// so if a listener throws, OnOptionsInvalidated does not run.
	/// </summary>
	public void Invalidated()
	{
		if (OnInvalidated != null)
		{
			try
			{
				OnInvalidated.Invoke(_currentOptions);
				
				OnOptionsInvalidated(_currentOptions);
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message);
				throw;
			}
		}
	}
	
	/// <summary>
	/// The curve output is scaled by 80 and shifted down by 80, so outputs from 0 to 1 map to -80
	/// to 0 dB. For example, an output of 0.5 gives -40.
	/// </summary>
	public static float ConvertToAttenuation(float scale)
	{
		return Mathfx.EaseOutCurve(scale / 100f) * 80 - 80;
	}
	
	/// <summary>
	/// Any nonzero value counts as true.
	/// </summary>
	bool int2bool(int i)
	{
		return i == 0 ? false : true;
	}
	
	int bool2int(bool b)
	{
		return b ? 1 : 0;
	}
	
	/// <summary>
	/// Stores the caller's object itself, then persists it and applies it.
	/// </summary>
	public void SetNewConfiguration(OptionsConfiguration config)
	{
		_currentOptions = config;
		
		CommitConfiguration(_currentOptions);
		
		Invalidated();
	}

	/// <summary>
	/// Builds a new object on each call. The language default is whatever the localization manager
	/// is set to at that moment.
	/// </summary>
	public OptionsConfiguration GetDefaultOptionsConfiguration()
	{
		OptionsConfiguration returnSettings = new OptionsConfiguration();
		
		OptionsConfiguration.GraphicsContainer conts = new OptionsConfiguration.GraphicsContainer();
		
		conts.AntiAliasingOn = true;
		conts.BloomOn = true;
		conts.FoV = 90f;
		conts.GodRaysOn = true;
		conts.MaxBlendWeights = 0;
		conts.MotionBlurOn = true;
		conts.PixelPerfectCanvas = true;
		conts.RealtimeReflectionProbes = true;
		conts.ShadowDistance = 100f;
		conts.ShadowCascades = 2;
		conts.ShadowProjection = 0;
		conts.ShadowResolution = 2;
		conts.TextureResolution = 0;
		conts.TreeBillboardDistance = 100f;
		conts.SSAOOn = true;
		conts.SoftParticles = true;
		conts.VSync = 0;
		conts.AnistropicFiltering = true;
		conts.MaxQueuedFrames = 1;
		conts.TreeShaderQuality = 0;
		conts.TerrainQuality = 2;
		conts.MaxPixelLights = 4;
		conts.Fullscreen = true;
		// -1 is out of range on purpose, so GetResolution falls back to the last filtered mode.
		conts.Resolution = -1;
		conts.DisplayIndex = 0;
		conts.UISize = 0;
		conts.TerrainDetailDensity = 1f;
		conts.RenderingPath = 0;
		// These feed the budget and bias that PlayerOwnerLODManager reads.
		conts.DynamicLODBudget = 500;
		conts.DynamicLODBias = 0.8f;
		returnSettings.Graphics = conts;
		
		OptionsConfiguration.SoundContainer soundConts = new OptionsConfiguration.SoundContainer();
		soundConts.FXVolume = 100f;
		soundConts.MasterVolume = 100f;
		soundConts.VoiceChatVolume = 100f;
		soundConts.MicrophoneVolume = 100f;
		soundConts.MusicVolume = 25f;
		soundConts.EnableChatSounds = false;
		returnSettings.Sound = soundConts;
		
		returnSettings.Language = new OptionsConfiguration.LanguageContainer()
		{
			CurrentLanguage = I2.Loc.LocalizationManager.CurrentLanguage
		};
		
		return returnSettings;
	}
}

/// <summary>
/// A non-generic subclass, since Unity serializes a UnityEvent only through a concrete type.
/// </summary>
public class ConfigurationAction : UnityEngine.Events.UnityEvent<OptionsConfiguration>
{
}
