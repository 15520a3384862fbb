/*
 * Exposes AudioController's volume-down and button-click sounds as methods that UI events can
 * call.
 */
using Services.Utilities;
using UnityEngine;

namespace Services.Sounds
{
	public class AudioExecutor : MonoBehaviour
	{

		public void  VolumeDown(){
            AudioController.Instance.VolumeDown();
		}

		public void OnButtonClick(){
			AudioController.Instance.OnButtonClick();
		}
	}
}
