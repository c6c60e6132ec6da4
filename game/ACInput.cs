/*
 * Turns touches on on-screen button textures, named input buttons and axes, and the accelerometer
 * into steering, throttle and action values for other scripts to read. Start scales each button
 * texture to the screen and caches its screen rectangle. It must run before Update, because Update
 * relies on those rectangles and on the pause menu that Start finds. Each frame, Update calls
 * UpdateInput to rebuild the touch flags, then eases the vertical value toward its target and
 * takes horizontal from tilt on mobile or from the axis elsewhere. The getters merge named buttons
 * with the touch flags.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ACInput : MonoBehaviour
{
    public GUITexture throttleTexture;
    public GUITexture brakeTexture;
    public GUITexture attackTexture;
    public GUITexture trickTexture;
    public GUITexture nitroTexture;
    public GUITexture pauseTexture;
    public float shakeMag = 1.5f;
    private Rect throttleRect;
    private Rect brakeRect;
    private Rect attackRect;
    private Rect trickRect;
    private Rect nitroRect;
    private Rect pauseRect;
    /// <summary>
    /// Current vertical drive in the range -1 to 1, eased from lastVert toward nextVert by
    /// vertStep.
    /// </summary>
    private float vert;
    private float hori;
    /// <summary>
    /// Low-pass filtered accelerometer reading that UpdateInput keeps and Update uses to steer on
    /// mobile.
    /// </summary>
    private Vector3 acc = Vector3.zero;
    private pauseMenu pauseObject;
    /// <summary>
    /// Seconds a full ease of the vertical value takes; vertStep grows by deltaTime divided by this
    /// value.
    /// </summary>
    public float smoothTime = 0.2f;
    private float lastVert;
    private float lastHori;
    private float nextVert;
    private float nextHori;
    private float vertStep;
    private float horiStep;
    private bool throttle;
    private bool brake;
    private bool attack;
    private bool attackLeft;
    private bool attackRight;
    private bool trick;
    private bool nitro;
    private bool lastPause;
    private bool pause;
    private bool cameraPosition;
    private bool lastCameraPosition;
    
    public virtual void Start()
    {
        if (null == throttleTexture)
            Debug.LogError("ACInput: throttleTexture not assigned");
        if (null == brakeTexture)
            Debug.LogError("ACInput: brakeTexture not assigned");
        if (null == attackTexture)
            Debug.LogError("ACInput: attackTexture not assigned");
        if (null == trickTexture)
            Debug.LogError("ACInput: trickTexture not assigned");
        if (null == nitroTexture)
            Debug.LogError("ACInput: nitroTexture not assigned");
        // Scaling uses the smaller ratio so buttons keep their shape and fit on screen; at
        // 1920x1080, scaleX is 2 and scaleY is 1.6875, so 1.6875 is used and a 100x100 inset at
        // (10,20) becomes 168.75x168.75 at (16.875,33.75).
        float scaleX = Screen.width / 960f;
        float scaleY = Screen.height / 640f;
        float scale = 0;
        if (scaleX < scaleY)
            scale = scaleX;
        else
            scale = scaleY;
        // Rect is a struct, so each inset is copied, scaled and written back; the hit rectangle is
        // read only after the write so it matches the resized texture.
        Rect inset = this.throttleTexture.pixelInset;
        inset.width = inset.width * scale;
        inset.height = inset.height * scale;
        inset.x = inset.x * scale;
        inset.y = inset.y * scale;
        this.throttleTexture.pixelInset = inset;
        this.throttleRect = this.throttleTexture.GetScreenRect();
        inset = this.brakeTexture.pixelInset;
        inset.width = inset.width * scale;
        inset.height = inset.height * scale;
        inset.x = inset.x * scale;
        inset.y = inset.y * scale;
        this.brakeTexture.pixelInset = inset;
        this.brakeRect = this.brakeTexture.GetScreenRect();
        inset = this.attackTexture.pixelInset;
        inset.width = inset.width * scale;
        inset.height = inset.height * scale;
        inset.x = inset.x * scale;
        inset.y = inset.y * scale;
        this.attackTexture.pixelInset = inset;
        this.attackRect = this.attackTexture.GetScreenRect();
        inset = this.trickTexture.pixelInset;
        inset.width = inset.width * scale;
        inset.height = inset.height * scale;
        inset.x = inset.x * scale;
        inset.y = inset.y * scale;
        this.trickTexture.pixelInset = inset;
        this.trickRect = this.trickTexture.GetScreenRect();
        inset = this.nitroTexture.pixelInset;
        inset.width = inset.width * scale;
        inset.height = inset.height * scale;
        inset.x = inset.x * scale;
        inset.y = inset.y * scale;
        this.nitroTexture.pixelInset = inset;
        this.nitroRect = this.nitroTexture.GetScreenRect();
        inset = this.pauseTexture.pixelInset;
        inset.width = inset.width * scale;
        inset.height = inset.height * scale;
        inset.x = inset.x * scale;
        inset.y = inset.y * scale;
        this.pauseTexture.pixelInset = inset;
        this.pauseRect = this.pauseTexture.GetScreenRect();
        // Trick and nitro buttons start hidden; EnableTrickTex and EnableNitroTex show them later.
        this.trickTexture.enabled = false;
        this.nitroTexture.enabled = false;
        this.pauseObject = (pauseMenu) GameObject.FindWithTag("level control").GetComponent(typeof(pauseMenu));
    }
    
    public virtual void  OnGUI () {}

    public virtual void  Update()
    {
        this.UpdateInput();
        // Keeps the previous target so a change in throttle or brake state can restart the ease
        // from the current value.
        float previousVert = this.nextVert;
        // A non-zero Vertical axis overrides touch easing and is used as is.
        if (Mathf.Abs(Input.GetAxis("Vertical")) != 0)
            this.vert = Input.GetAxis("Vertical");
        else
        {
            // Throttle alone gives a target of 1, brake alone -1, and both or neither 0.
            this.nextVert = 0;
            if (this.throttle)
                this.nextVert++;
            if (this.brake)
                this.nextVert--;
            if (this.nextVert != previousVert)
            {
                this.lastVert = this.vert;
                this.vertStep = 0;
            }

            // On the first frame after a change vertStep is 0, so vert still equals lastVert; with
            // smoothTime 0.2 at 60 fps the step rises by about 0.083 per frame and reaches 1 after
            // 12 frames.
            this.vert = Mathf.SmoothStep(this.lastVert, this.nextVert, this.vertStep);
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // Tilt about the device's y axis steers, and its sign flips with the landscape side so
            // that right stays right.
            if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
                this.hori = Mathf.Clamp(this.acc.y, -1, 1);
            else
                this.hori = Mathf.Clamp(-this.acc.y, -1, 1);
        }
        else
            this.hori = Input.GetAxis("Horizontal");
        // Steps advance after vert is computed and are capped at 1 so SmoothStep stays at its
        // target.
        if (vertStep < 1)
            this.vertStep = Mathf.Min(this.vertStep + Time.deltaTime / this.smoothTime, 1);
        if (horiStep < 1)
            this.horiStep = Mathf.Min(this.horiStep + Time.deltaTime / this.smoothTime, 1);
    }

    public virtual void  UpdateInput () {
        this.throttle = false;
        this.brake = false;
        this.attack = false;
        this.trick = false;
        this.nitro = false;
        this.cameraPosition = false;
        // The previous pause state is kept before the flags are rebuilt so GetPause can detect a
        // new press.
        this.lastPause = this.pause;
        // While the pause menu is active, pause and the accelerometer filter stay frozen and every
        // action flag stays false.
        if (this.pauseObject.IsActive())
            return;
        this.pause = false;
        var touches = Input.touches;
        for (int i = 0; i < touches.Length; i++)
        {
            Touch touch;
            touch = touches[i];

            // Ended and Canceled touches are ignored, so a finger counts only while it is down;
            // one touch can set several flags if rectangles overlap.
            switch (touch.phase)
            {
                case TouchPhase.Ended:
                    break;
                case TouchPhase.Canceled:
                    break;
                default:
                    if (this.IsWithinRect(touch.position, this.throttleRect))
                        this.throttle = true;
                    if (this.IsWithinRect(touch.position, this.brakeRect))
                        this.brake = true;
                    if (this.IsWithinRect(touch.position, this.attackRect))
                        this.attack = true;
                    if (this.IsWithinRect(touch.position, this.trickRect))
                        this.trick = true;
                    if (this.IsWithinRect(touch.position, this.nitroRect))
                        this.nitro = true;
                    if (this.IsWithinRect(touch.position, this.pauseRect))
                        this.pause = true;
                    break;
            }
        }

        // Each frame keeps 25% of the old reading and takes 75% of the new one, which smooths
        // jitter.
        this.acc = Vector3.Lerp(this.acc, Input.acceleration, 0.75f);
    }

    /// <summary>
    /// The inequalities are strict, so a touch exactly on an edge is outside.
    /// </summary>
    public virtual bool IsWithinRect(Vector2 pos, Rect rec) =>
        pos.x > rec.xMin && pos.x < rec.xMax && pos.y > rec.yMin && pos.y < rec.yMax;

    public virtual float GetHorizontal() => this.hori;

    public virtual float GetVertical() => this.vert;

    public virtual bool GetAttack() => Input.GetButton("Attack") ? true : this.attack;

    public virtual bool GetAttackLeft() => Input.GetButton("Attack left") ? true : this.attackLeft;

    public virtual bool GetAttackRight() => Input.GetButton("Attack right") ? true : this.attackRight;

    public virtual bool GetTrick() => Input.GetButton("Trick") ? true : this.trick;

    /// <summary>
    /// The keyboard nitro fires only on the frame the button goes down, while touch nitro holds for
    /// as long as the finger stays on the button.
    /// </summary>
    public virtual bool GetNitro() => Input.GetButtonDown("Nitro") ? true : this.nitro;

    public virtual bool GetPause()
    {
        // True only on the first frame the pause area is touched, so a held finger does not toggle
        // pause on every frame.
        return Input.GetButtonDown("Pause") || (!this.lastPause && this.pause);
    }

    /// <summary>
    /// Comparing squared values avoids a square root; with shakeMag 1.5, a shake needs squared
    /// acceleration above 2.25.
    /// </summary>
    public virtual bool GetRecover() => Input.GetButtonDown("Remount") || Input.acceleration.sqrMagnitude > this.shakeMag * this.shakeMag;

    public virtual void EnableTrickTex(bool en) => this.trickTexture.enabled = en;

    public virtual void EnableNitroTex(bool en) => this.nitroTexture.enabled = en;

    public virtual void Main() {}
}
