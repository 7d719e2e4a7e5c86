/*
 * Streams a device camera into the sibling RawImage while the object is enabled and reports
 * whether it runs through isPlaying. Each PlayCamera call stops the current texture first.
 * Starting takes the only camera when fewer than two exist, otherwise the first whose facing
 * matches ifFrontCam. SwitchCamera changes that choice and restarts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(RawImage))]
public class VWebCamera : MonoBehaviour
{
    public BoolReactiveProperty isPlaying;
    public bool isOneCam;
    public bool ifFrontCam;
    WebCamTexture camTexture;

    void OnEnable()
    {
        PlayCamera(true);
    }

    public void PlayCamera(bool play)
    {
        if (camTexture != null) camTexture.Stop();
        if (play)
        {
            var devices = WebCamTexture.devices;
            isOneCam = devices.Length < 2;
            var device = isOneCam ? devices[0] : devices.First(d => d.isFrontFacing == ifFrontCam);
            camTexture = new WebCamTexture(device.name);
            GetComponent<RawImage>().texture = camTexture;
            camTexture.Play();
        }
        isPlaying.Value = play;
    }

    public void SwitchCamera(bool front)
    {
        ifFrontCam = front;
        PlayCamera(true);
    }

    void OnDisable()
    {
        PlayCamera(false);
    }
}
