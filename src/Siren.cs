/*
 * Runs one siren's song. StartSinging stores the cone, plays the sing animation and sound, and
 * sets timeLeft to sirenSongLength. Update counts timeLeft down, copies the cone into coneTarget
 * every frame, and stops the song when the time runs out.
 */
using UnityEngine;

public class Siren : MonoBehaviour
{
    public float timeLeft;
    public Target coneTarget;
    public bool activated = false;
    public GameObject akObj;

    public Cone cone = new Cone();
    public float coneInnerAngleDeg = 20.0f;
    public float sirenSongLength = 4.0f;
    public string akStart = "SirenSong1_Start";
    public string akStop = "SirenSong1_Stop";
    public string animIdle = "Siren_Idle";
    public string animSing = "Siren_Sing";

    // Use this for initialization
    void Start()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.Play(animIdle);
        } else
        {
            Debug.Log("No Animator!");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // timeLeft keeps falling while the siren is idle; the clamp in UpdateCone keeps alpha at
        // 0.
        timeLeft -= Time.deltaTime;

        UpdateCone();

        if (activated && timeLeft <= 0.0f)
        {
            StopSinging();
        }
    }

    void UpdateCone()
    {
        coneTarget.highlightRadius = cone.direction.magnitude;
        coneTarget.direction = cone.direction;
        coneTarget.innerAngleRad = cone.innerAngleRad;
        // The highlight fades from 0.5 to 0 over the last second of the song.
        coneTarget.alpha = Mathf.Clamp(timeLeft, 0.0f, 1.0f) * 0.5f;
    }

    public void StartSinging(Cone targetCone, float time)
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.Play(animSing);
        }
        else
        {
            Debug.Log("No Animator!");
        }
        AkSoundEngine.PostEvent(akStart, akObj);

        this.activated = true;
        // This keeps the caller's Cone object, so later changes the caller makes to it show up
        // here.
        this.cone = targetCone;
        this.timeLeft = sirenSongLength;

        UpdateCone();
    }

    public void StopSinging()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.Play(animIdle);
        }
        else
        {
            Debug.Log("No Animator!");
        }
        AkSoundEngine.PostEvent(akStop, akObj);

        timeLeft = 0;
        activated = false;
        coneTarget.highlightRadius = 0;
        UpdateCone();
        Debug.Log("Siren songs deactivated");
    }
}
