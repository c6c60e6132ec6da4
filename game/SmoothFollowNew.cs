/*
 * Spawns the player's chosen vehicle prefab at the object tagged Respawn and makes this camera
 * trail it. Start picks the prefab and spawns it if the spawn point already exists. Update retries
 * the spawn until it succeeds, and eases the follow distance according to the static goCam flag.
 * LateUpdate places the camera behind and above the target and, outside the editor, can roll it by
 * the input's horizontal axis.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollowNew : MonoBehaviour
{
	public Transform target;

	public float distance;

	public float height;

	public float heightDamping;

	public float rotationDamping;

	public float smooth;

	[NonSerialized]
	public static bool goCam;

	public GameObject[] playerBikes;

	public bool tiltCompensation;

	public bool invertTiltCompensation;

	public bool debugMode;

	public int bikeIndex;

	private float lookOffset;

	private GameObject carspawnPrefab;

	private GameObject instantiatedCar;

	private GameObject spawn;

	private ACInput input;

	static SmoothFollowNew()
	{
	}

	public SmoothFollowNew() :
	base()
	{
		distance = 10f;
		height = 5f;
		heightDamping = 2f;
		rotationDamping = 3f;
		lookOffset = 100f;
	}

	public virtual void Start()
	{
		input = (ACInput)GameObject.FindWithTag("Input").GetComponent(typeof(ACInput));
		spawn = GameObject.FindWithTag("Respawn");
		if (debugMode)
		{
			carspawnPrefab = playerBikes[bikeIndex];
		}
		else
		{
			int selectedCar = PlayerPrefs.GetInt("selectedCar");
			// The stored selection is read as 1-based, so a saved value of 2 picks playerBikes[1].
			carspawnPrefab = playerBikes[selectedCar - 1];
		}
		// Falls back to the first prefab when the chosen array slot is empty.
		if (carspawnPrefab == null)
		{
			carspawnPrefab = playerBikes[0];
		}
		if (spawn != null)
		{
			instantiatedCar = (GameObject)Instantiate(carspawnPrefab, spawn.transform.position, spawn.transform.rotation);
			target = instantiatedCar.transform;
		}
	}

	public virtual void Update()
	{
		// Looks for the spawn point each frame until one exists, then spawns the vehicle there and
		// targets it.
		if (spawn == null)
		{
			spawn = GameObject.FindWithTag("Respawn");
			if (spawn != null)
			{
				instantiatedCar = (GameObject)Instantiate(carspawnPrefab, spawn.transform.position, spawn.transform.rotation);
				target = instantiatedCar.transform;
			}
		}
		if (goCam)
		{
			if (distance < 15f)
			{
				distance += 0.04f;
			}
		}
		else if (distance > 10f)
		{
			distance += -0.02f;
		}
	}

	public virtual void LateUpdate()
	{
		if (!target)
		{
			return;
		}
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		float currentRotationAngle = transform.eulerAngles.y;
		// LerpAngle takes the shortest way round 0/360, so the camera swings gradually toward the
		// target's heading.
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		Quaternion currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);
		transform.position = target.position;
		// Puts the camera distance units behind the target along the damped heading only, ignoring
		// the target's pitch and roll.
		transform.position = transform.position - currentRotation * new Vector3(0f, 0f, distance);
		float pitch = target.eulerAngles.x;
		// Euler x comes back in 0..360, so 350 becomes -10, which gives a pitchOffset of -1.
		if (pitch > 180f)
		{
			pitch -= 360f;
		}
		float pitchOffset = pitch / 10f;
		float heightVelocity = default(float);
		// heightVelocity restarts at zero every frame, so no damping state carries over between
		// calls.
		float currentHeight = Mathf.SmoothDamp(wantedHeight, wantedHeight + pitchOffset, ref heightVelocity, Time.deltaTime);
		Vector3 position = transform.position;
		position.y = currentHeight;
		transform.position = position;
		transform.LookAt(target);
		// Roll is skipped when tiltCompensation is off and in the Windows and macOS editors.
		if (!tiltCompensation || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		if (invertTiltCompensation)
		{
			// A horizontal input of 0.5 rolls the view 45 degrees here; the other branch gives
			// -45.
			float tilt = input.GetHorizontal() * 90f;
			Quaternion rotation = transform.rotation;
			Vector3 eulerAngles = rotation.eulerAngles;
			eulerAngles.z = tilt;
			rotation.eulerAngles = eulerAngles;
			transform.rotation = rotation;
		}
		else
		{
			float tilt = -1f * input.GetHorizontal() * 90f;
			Quaternion rotation = transform.rotation;
			Vector3 eulerAngles = rotation.eulerAngles;
			eulerAngles.z = tilt;
			rotation.eulerAngles = eulerAngles;
			transform.rotation = rotation;
		}
	}

	public virtual void Main()
	{
	}
}
