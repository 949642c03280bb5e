/*
 * Adapts one SteamVR-tracked Vive controller to the ISRDeviceGamePad interface under the key
 * "HtcViveInput". The controller GameObject is fetched lazily from HtcViveDevice by ID, and the
 * asset loader and cursor are also created on first use. Process starts a single asynchronous
 * pad-model load when no model is set, then advances any haptic pulse begun by Shock(time,
 * strength) using the frame's unscaled delta, so it is called once per frame. Raycasters are kept
 * one per mode in a dictionary, and each raycaster can remove its own entry.
 */
using Autofac;
using SRInputDeviceLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Valve.VR;
using UnityEngine;

namespace SRDeviceSteamVR
{
	[RegisterAttribute(typeof(ISRDeviceGamePad), "HtcViveInput")]
    public class HtcVivePad : ISRDeviceGamePad
    {

		private GameObject _default;
		private GameObject _curModel;
		private GameObject _prevModel;
	    private GameObject _gameobject;
		private GameObject model;
      
		Dictionary<SRRaycastMode, ISRRaycaster> dicraycast = new Dictionary<SRRaycastMode, ISRRaycaster>();

	    private ISRInputAssetLoader inputAssetLoader;
	    private ISRInputAssetLoader InputAssetLoader
	    {
		    get
		    {
			    if (inputAssetLoader == null)
			    {
				    // The loader key is read only on this first access, so later key changes do
				    // not affect an existing pad.
				    inputAssetLoader = DependencyInjection.Container.ResolveKeyed<ISRInputAssetLoader>(SRVLInputManager.GetcurrentAssetLoaderKey());
			    }
			    return inputAssetLoader;
		    }
	    }

		private GameObject _cursor;

	    public void GetCursor(Action<GameObject> callBack)
	    {
		    // If the loader yields null, _cursor stays null, the callback receives null, and the
		    // next call tries loading again.
		    if (_cursor == null)
		    {
				InputAssetLoader.LoadCursorResource(cursor =>
			    {
					if(cursor != null)
					{
						_cursor = cursor;
						// Passing false keeps the cursor's local pose, so it sits relative to the
						// controller rather than at its old world position.
						_cursor.transform.SetParent(gameobject.transform,false);				  
					}
					callBack(_cursor);

				});
		    }
		    else
		    {
			    callBack(_cursor);
		    }
			 
	    }
		
		public int ID { get; set;}
		public GameObject gameobject 
		{
			get
			{
				// Unity's == also treats a destroyed object as null, so a destroyed controller
				// object is fetched again by ID.
				if (_gameobject == null)
				{
					_gameobject = HtcViveDevice.Instance.GetMoveGameObject(ID);
				}

				return _gameobject;
			}
			set
			{
				_gameobject = value;
			}
		}

		public ISRRaycaster Raycaster(SRRaycastMode raycastType = SRRaycastMode.Ray) 
		{
			if (dicraycast.ContainsKey(raycastType))
				return dicraycast[raycastType];
			else
				return null;
		}

		public ISRRaycaster AddRaycaster(SRRaycastMode raycastType)
		{
			if (!dicraycast.ContainsKey(raycastType))
			{
				// The removal callback lets the raycaster drop its own entry, so a later
				// AddRaycaster for this mode can create a fresh one.
				ISRRaycaster ray = SRRaycasterFactory.createRay(raycastType, this.gameobject, () =>
					{ dicraycast.Remove(raycastType); }
				);

				dicraycast.Add(raycastType, ray);
				return ray;
			}

			// An existing raycaster is not returned here; callers read it through Raycaster.
			return null;
		}

		public bool anyKeyDown 
		{
			get 
			{
				// ID 1 maps to the left controller and 2 to the right; any other ID reports no key
				// down.
				if (ID == 1)
					return HtcViveDevice.Instance.GetLeftAnyKeyDown();
				else if (ID == 2)
					return HtcViveDevice.Instance.GetRightAnyKeyDown();
				else
					return false;
			}
		}

		public void PlayAnimation(string strAni)
		{
			
		}

		public void SetModelShow(bool bShow)
		{
			if (model != null)
				model.gameObject.SetActive(bShow);
		}

		public int GetControlIndex(Transform target)
		{
			// The target must carry a SteamVR_TrackedObject, whose tracked index is used for
			// haptics.
			return (int)target.GetComponent<SteamVR_TrackedObject>().index;
		}
		
		private bool _loadingGamePadResource;

		public void Process()
		{
			if (!_loadingGamePadResource)
			{
				if (gameobject != null && _curModel == null)
				{
					// The flag stops later frames from starting a second load while this callback
					// is pending, and it also suspends Shock until the load finishes.
					_loadingGamePadResource = true;
					InputAssetLoader.LoadGamePadResource(ID, Go =>
					{
						if (Go != null)
						{
							_prevModel = _gameobject.transform.Find("Model").gameObject;
							_prevModel.SetActive(false);
							_curModel = Go;
							_curModel.transform.SetParent(_gameobject.transform, false);
						}
						else
						{
							// On a failed load the existing "Model" child becomes both current and
							// previous, so _curModel is non-null and no further load is attempted.
							_curModel = _prevModel = _gameobject.transform.Find("Model").gameObject;
						}

						_loadingGamePadResource = false;
					});
				}

				Shock();
			}
		}

	    private void Load(string path, Vector3 vector)
		{
			if (path == null)
			{
				// A null path restores the default model and destroys the previous model unless it
				// is the default.
				_default.SetActive(true);
				if (_prevModel != _default)
				{
					UnityEngine.Object.DestroyImmediate(_prevModel);
				}
				_prevModel = _default;
				return;
			}

			if (path == "")
			{
				Debug.Log("未配置模型ab资源");
				return;
			}
			// The bundle path is built relative to the configured resource root.
			AssetBundle ab = AssetBundle.LoadFromFile(SRVLInputManager.ResFileManager.ConfigRootPath + "/" + path);
			if (ab == null)
			{
				Debug.Log("无模型ab资源");
				return;
			}
			if (ab != null)
			{

				string[] assetName = ab.GetAllAssetNames();
				foreach (string name in assetName)
				{
					if (name.ToLower().Contains(".prefab"))
					{
						GameObject tempGo = ab.LoadAsset<GameObject>(name);
						model = UnityEngine.Object.Instantiate(tempGo);
						model.name = "NewModel";
						model.transform.SetParent(gameobject.transform);
						model.transform.localEulerAngles = Vector3.zero;
						model.transform.localPosition = Vector3.zero;
						_prevModel.SetActive(false);
						if (_default == _prevModel)
						{
							_prevModel.SetActive(false);
						}
						else
						{
							UnityEngine.Object.DestroyImmediate(_prevModel);
						}
						_prevModel = model;
						ab.Unload(false);
					}
				}
			}

		}

		public bool Is3DDevice()
		{
			return true;	
		}

		/// <summary>
		/// Only records the pulse; Process then fires a pulse each frame until the accumulated time
		/// reaches time. For example, time 0.5 at 90 frames per second gives about 45 pulses.
		/// </summary>
		public bool Shock(float time, int strength)
		{
			m_device = SteamVR_Controller.Input(GetControlIndex(gameobject.transform));

			m_duringtime = time;
			m_timer = 0;
			m_strength = (ushort)strength;
			m_shockStatus = true;

			return false;
		}
			
		void Shock()
		{
			if (m_shockStatus)
			{
				if (m_timer < m_duringtime)
				{
					// Unscaled time keeps the vibration length independent of Time.timeScale.
					m_timer += Time.unscaledDeltaTime;

					m_device.TriggerHapticPulse(m_strength, EVRButtonId.k_EButton_Axis0);
				}
				else
				{
					m_timer = 0;
					m_shockStatus = false;
				}
			}
		}

		float m_duringtime;
		ushort m_strength;
		float m_timer;
		bool m_shockStatus = false;
		SteamVR_Controller.Device m_device;

		public Vector3? GetGamePadPosition()
		{
			if (gameobject != null)
				return gameobject.transform.position;
			else
				return null;
		}

		public Ray? GetGamePadRay()
		{
			if (gameobject != null)
				return new Ray(gameobject.transform.position, gameobject.transform.forward);
			else
				return null;
		}

		public void ChangePadModel(GameObject abObject, Action<GameObject> callback)
		{
			// Re-applying the current model does nothing, and the callback is not invoked.
			if (abObject == _curModel)
				return;

			if (abObject != null)
			{
				if (_curModel == null)
				{
					// On the first swap, the controller's built-in "Model" child is treated as the
					// current model.
					_curModel = gameobject.transform.Find("Model").gameObject;
				}
				_prevModel = _curModel;
				if (_prevModel != null)
				{

					_prevModel.SetActive(false);
				}

				_curModel = abObject;
				_curModel.transform.SetParent(gameobject.transform, false);
				_curModel.transform.localPosition = Vector3.zero;
				_curModel.transform.localRotation = Quaternion.identity;

				if (!_curModel.activeSelf)
				{
					_curModel.SetActive(true);
				}

				// The replaced model is only hidden, so the callback owner decides whether to
				// destroy or reuse it.
				callback(_prevModel);
			}
			else
			{
				Debug.LogWarning("AB GameObject Can be Empty");
			}
		}

		public void SetModelLocalRotation(Vector3 rotation)
	    {
			if (_curModel != null)
			    _curModel.transform.localEulerAngles = rotation;
	    }

		public void SetModelLocalScate(Vector3 scale)
	    {
		    if (_curModel != null)
				_curModel.transform.localScale = scale;
	    }

		public void SetModelLocalPositon(Vector3 pos)
	    {
		    if (_curModel != null)
			    _curModel.transform.localPosition = pos;
	    }

		public void Destroy()
	    {
		    
	    }

		public void CheckRaycastExist()
	    {
			AddGamePadRaycast(this, SRRaycastMode.Ray);
			ISRRaycaster raycaster = AddGamePadRaycast(this, SRRaycastMode.Graphic);
		    // The Fixed method is added only once, so repeated calls leave the container
		    // unchanged.
		    if (raycaster != null && !raycaster.raycastMethodContainer.Contains(SRRaycastMethodMode.Fixed))
		    {
			    raycaster.raycastMethodContainer.Add(SRRaycastMethodMode.Fixed);
		    }
	    }

		private ISRRaycaster AddGamePadRaycast(ISRDeviceGamePad pad, SRRaycastMode rayMode)
	    {
		    if (pad.Raycaster(rayMode) == null)
		    {
			    // Init runs only for a newly created raycaster; an existing one is returned
			    // untouched.
			    pad.AddRaycaster(rayMode).Init();
		    }

		    return pad.Raycaster(rayMode);
	    }
    }
}
