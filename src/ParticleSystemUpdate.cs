using UnityEngine;

public class ParticleSystemUpdate : MonoBehaviour {

    private ParticleSystem particleSystem;
    private ParticleSystem.MainModule particleSystem_Main;
    public bool TIME_CONTROL = true;

    private VirtualJoystick virtualJoystick;

    void Awake()
    {
        particleSystem = gameObject.GetComponent<ParticleSystem>();
        particleSystem_Main = particleSystem.main;

        virtualJoystick = GameObject.Find("Joystick").GetComponent<VirtualJoystick>();
    }

	void Update ()
    {
        // The particles freeze while the joystick magnitude is 0 and TIME_CONTROL is on. They
        // resume only from a paused state.
        if (virtualJoystick.Vector() == 0 && TIME_CONTROL)
        {
            // Player does not move, freeze the particle system
            particleSystem.Pause();
        }
        else if (particleSystem.isPaused == true)
        {
            particleSystem.Play();
        }

        // The whole GameObject is removed once playback time reaches the main module's duration.
        if (particleSystem.time >= particleSystem_Main.duration)
            Destroy(this.gameObject);
    }
}
