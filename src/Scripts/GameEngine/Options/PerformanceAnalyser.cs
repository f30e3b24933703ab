/*
 * Records the focused player's position, rotation, velocity and frame rate to a CSV file once per
 * frame while Enabled. The FPS counter and player tracker update every frame either way, and each
 * frame builds a Snapshot and writes it as one line. The file opens in Start and closes in
 * OnDestroy.
 */
using System;
using UnityEngine;
using System.IO;

public class PerformanceAnalyser : MonoBehaviour
{
	private string _outPath;
	public string OutPathLocal = "dump.csv";
	public bool Enabled;
	private string _randString = string.Empty;
	private FPSCounter _fpsCounter;
	private TextWriter _outStream;
	private GameObject _player;
	private PlayerTracker _playerTracker;
	
	void Start()
	{
		// Both helpers are created before the Enabled check, because Update uses them even when
		// logging is off.
		_fpsCounter = new FPSCounter();
		_playerTracker = new PlayerTracker();
		
		if (!Enabled)
			return;
		
		// Colons from the time are replaced, since they are not allowed in Windows file names, and
		// a random value is appended to make the file name unlikely to repeat.
		_randString = DateTime.Now.ToShortTimeString().Replace(':','-') + UnityEngine.Random.value;
		
		_outPath = Application.dataPath + _randString + OutPathLocal;
		
		// The writer stays open for the component's whole life.
		_outStream = new StreamWriter(_outPath);

	}
	
	void Update()
	{
		_fpsCounter.Update();
		
		_playerTracker.Update();
		
		if (!Enabled)
			return;

		Snapshot s = new Snapshot(_playerTracker.PlayerPosition,_playerTracker.PlayerRotation,_playerTracker.PlayerVelocity,_fpsCounter.FPS);
		
		_outStream.WriteLine(s.Serialise());

	}
	
	void OnDestroy()
	{
		if (!Enabled)
			return;
		
		_outStream.Close();

	}
	
	public class FPSCounter
	{
		public float FPSUpdateInterval = 0.5f;
		public float FPS = 0.0f;
		private float _accum = 0.0f;
		private int  _frames = 0;

		/// <summary>
		/// Averages over the interval. For example, 31 frames in 0.51 s gives about 60.8 FPS, after
		/// which both totals reset.
		/// </summary>
		public void Update()
		{
			_accum += Time.deltaTime;
			_frames = _frames + 1;
			
			if(_accum > FPSUpdateInterval)
			{
				FPS = (float)_frames/_accum;
				
				string format = System.String.Format("{0:F2} FPS",FPS);
				
				DebugHelper.Dump(format, 0,DebugLoggingLevel.High);
				
				_accum = 0.0f;
				_frames = 0;
			}
			
		}

	}
	
	public class PlayerTracker
	{
		public Vector3 PlayerPosition;
		public Vector3 PlayerRotation;
		public Vector3 PlayerVelocity;
		private GameObject _playerGameObject;
		
		/// <summary>
		/// Until a focused player exists, the values stay zero. The frame that finds the player
		/// only stores it, and values are read from the next frame.
		/// </summary>
		public void Update()
		{
			if (_playerGameObject == null)
			{
				_playerGameObject = GameManager.Instance.FocusedPlayer;
			}
			else
			{
				PlayerPosition = _playerGameObject.transform.position;
				PlayerRotation = _playerGameObject.transform.rotation.eulerAngles;
				PlayerVelocity = _playerGameObject.GetComponentByInterface<CharacterMotorSimple>().CurrentVelocity;
			}
		}
	}
	
	public struct Snapshot
	{
		private Vector3 _playerPosition;
		private Vector3 _playerRotation;
		private Vector3 _playerVelocity;
		private readonly float _frameRate;
		
		public Snapshot(Vector3 playerPosition, Vector3 playerRotation, Vector3 playerVelocity, float frameRate)
		{
			_playerPosition = playerPosition;
			_playerRotation = playerRotation;
			_playerVelocity = playerVelocity;
			_frameRate = frameRate;
		}
	
		/// <summary>
		/// Ten fields in order: position, rotation angles and velocity as x, y, z each, then frame
		/// rate.
		/// </summary>
		public string Serialise()
		{
			return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",_playerPosition.x,_playerPosition.y,_playerPosition.z,
			                     _playerRotation.x,_playerRotation.y,_playerRotation.z,
			                    _playerVelocity.x,_playerVelocity.y,_playerVelocity.z,_frameRate);
		}
	}
}
