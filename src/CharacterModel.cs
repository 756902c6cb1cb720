/*
 * Drives one character rig. It applies named cloth sets (textures, pants colour and which
 * accessories show) and tracks enabled accessories through each accessory's Enable delegate. It
 * tweens the Animator's sit and bath parameters, blends the hair-style parameter in a coroutine,
 * and switches or fades special accessories whose parts are found by name prefix.
 * DetectSpecialAccesoirs and PrepareAccesoirTracker set their state up lazily, once, from Awake
 * and from the cloth and accessory setters. Init must run before Sitting or SittingBathtube,
 * because it creates the tween runner; it also sizes a render texture from the mesh bounds and
 * binds RenderCamera to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class CharacterModel : MonoBehaviour
{
	#region Fields

	private LookDirection activeLookDirection;
	public enum LookDirection
	{
		Up,
		Down,
		Left,
		Right
	}

	public LookDirection DefaultLookDirection = LookDirection.Down;
	public AvatarMask Avatar_Leg;
	public Transform Jaw;

	private Character characterScript;

	/// <summary>
	/// Set by PrepareAccesoirTracker so that each accessory gets its tracking handler only once.
	/// </summary>
	private bool accesoirTrackerPrepared;
	/// <summary>
	/// Filled only by OnAccesoirEnabledStateChanged through the Enable handlers; IsAccesoirEnabled
	/// reads it.
	/// </summary>
	private List<CharacterAccessoire> enabledAccesoirs = new List<CharacterAccessoire>();

	#endregion

	#region Public Properties

	[Serializable]
	public class CharacterAccessoire
	{
		public string Name;
		public Renderer MeshRenderer;
		/// <summary>
		/// PrepareAccesoirTracker and SetCloth attach handlers here; Unity does not serialize
		/// Action fields, so they exist only at runtime.
		/// </summary>
		public Action<bool> Enable;
	}

	[SerializeField]
	private SkinnedMeshRenderer meshRenderer;

	public SkinnedMeshRenderer MeshRenderer {
		get {
			// Cached after the first lookup; this takes the first SkinnedMeshRenderer found on
			// this object or its children.
			if (meshRenderer == null)
				meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

			return meshRenderer;
		}
	}

	[SerializeField]
	private Animator eyes;

	public Animator Eyes {
		get {
			// Matches the child's GameObject name exactly; the result stays null when no Animator
			// has that name.
			if (eyes == null)
				eyes = GetComponentsInChildren<Animator>().FirstOrDefault(x => x.gameObject.name == "augen");

			return eyes;
		}
	}


	[Serializable]
	public class CharacterClothSet
	{
		public string Name;
		public Color MaterialColor;
		public List<string> CharacterAccessoire = new List<string>();
		public List<CustomCharacterClothSet> Custom = new List<CustomCharacterClothSet>();

		public Texture PantsTexture;
		public Texture BodyTexture;

		[Serializable]
		public class CustomCharacterClothSet
		{
			public Renderer renderer;
			public Texture texture;
		}
	}

	/// <summary>
	/// SetCloth looks sets up by Name, so with duplicate names the first one wins.
	/// </summary>
	public List<CharacterClothSet> Sets = new List<CharacterClothSet>();
	private List<CharacterAccessoire> all = new List<CharacterAccessoire>();
	private bool clothTrackerPrepared;

	/// <summary>
	/// An unknown name changes nothing visible, but special-accessory detection and handler setup
	/// still run.
	/// </summary>
	public void SetCloth(string Name = "Default")
	{
		DetectSpecialAccesoirs();

		// The handlers are added on the first call only, so "all" gets one add or remove per toggle.
		if (!clothTrackerPrepared) {
			clothTrackerPrepared = true;
			foreach (var s in Accessoires) {
				s.Enable += (b) => {
					if (!b)
						all.Remove(s);
					else
						all.Add(s);
				};
			}
		}

		var res = Sets.FirstOrDefault(x => x.Name == Name);

		if (res != null) {
			BodyMaterial.SetTexture("_MainTex", res.BodyTexture);
			PantsMaterial.SetTexture("_MainTex", res.PantsTexture);
			PantsMaterial.SetColor("_Color", res.MaterialColor);

			// Every accessory not listed in the set is hidden, so a set with an empty list hides
			// them all.
			SetCharacterAccessoire(res.CharacterAccessoire.ToArray());
			foreach (var custom in res.Custom) {
				if (custom != null && custom.renderer != null && custom.renderer.material != null)
					custom.renderer.material.SetTexture("_MainTex", custom.texture);
				else
					Debug.LogWarning("could not set '_MainTex' for item " + (custom == null ? " (item is nul)" : " " + custom.ToString()));
			}
		}
	}

	/// <summary>
	/// Names are compared exactly and case-sensitively; every entry in Accessoires is either shown
	/// or hidden, so a call with no arguments hides all of them.
	/// </summary>
	public void SetCharacterAccessoire(params string[] Accessoire)
	{
		DetectSpecialAccesoirs();
		PrepareAccesoirTracker();

		foreach (var s in Accessoires) {
			if (Accessoire.Contains(s.Name)) {
				if (s.MeshRenderer != null)
					s.MeshRenderer.gameObject.SetActive(true);
				EnableCharacterAccessoire.SetAccesoireEnabled(s, true, true);
			} else {
				if (s.MeshRenderer != null)
					s.MeshRenderer.gameObject.SetActive(false);
				EnableCharacterAccessoire.SetAccesoireEnabled(s, false, false);
			}
		}
	}

	/// <summary>
	/// An unknown name logs a warning and returns false, the same result as a known accessory that
	/// is disabled.
	/// </summary>
	public bool IsAccesoirEnabled(string accesoirName) {
		CharacterAccessoire matchingAccessoire = GetAccessoire(accesoirName);
		if (matchingAccessoire == null) {
			Debug.LogWarning("IsAccesoirEnabled failed, nothing found for name '"+accesoirName+"'");
			return false;
		}
		return IsAccesoirEnabled(matchingAccessoire);
	}

	public bool IsAccesoirEnabled(CharacterAccessoire characterAccessoire) {
		if (characterAccessoire == null) {
			Debug.LogWarning("IsAccesoirEnabled failed, characterAccessoire is null");
			return false;
		}
		return enabledAccesoirs.Contains(characterAccessoire);
	}


	/// <summary>
	/// Handlers are attached only to the entries present at the first preparation; entries added
	/// later are not tracked.
	/// </summary>
	public List<CharacterAccessoire> Accessoires = new List<CharacterAccessoire>();

	[SerializeField]
	[Tooltip("provide hair style name to use for reset hair to default style")]
	private string defaulHairStylename = "default";

	[Serializable]
	public class HairStyle
	{
		[Tooltip("provide name to identify style")]
		public string styleName = string.Empty;
		[Tooltip("provide float value so style canbe blend in by state machine ")]
		public float blendValue = 0f;
	}

	[SerializeField]
	[Tooltip("provide parameter name used in hair style blend tree, to modify animation state")]
	private string hairStyleBlendTreeValue = "HairStyle";

	[SerializeField]
	[Tooltip("provide available hair styles for the character")]
	private HairStyle[] hairStyles;
	/// <summary>
	/// This is set only when the list is non-empty, so an empty or null list is checked again on
	/// every call.
	/// </summary>
	private bool specialAccesoirsDetected;

	[SerializeField]
	[Range(0, 1)]
	private float sitValue;

	/// <summary>
	/// The setter pushes each value to the Animator at once, so every step of a tween reaches the
	/// animation; the Range limit applies only in the inspector and the setter does not clamp.
	/// </summary>
	public float SitValue {
		get { return sitValue; }
		set {
			sitValue = value;
			Sit();
		}
	}

	[SerializeField]
	[Range(0, 1)]
	private float sitBathValue;

	public float SitBathValue {
		get { return sitBathValue; }
		set {
			sitBathValue = value;
			SitBath();
		}
	}


	public SkinnedMeshRenderer Pyjama;

	[Serializable]
	public class SpecialAssecoir
	{
		[Tooltip("provide a unique key to access the special accesoir in code")]
		public string key = string.Empty;
		[Tooltip("provide a nice desciption for easy debugging/usage")]
		public string description = string.Empty;
		/// <summary>
		/// Compared case-insensitively as a prefix of each child's name, including nested and
		/// inactive children.
		/// </summary>
		[Tooltip("allow automatic detecting parts, all parts must start with that string - ignoring upper/lower-case")]
		public string partsNameBase = "Schaum";
		/// <summary>
		/// When this is false, parts must be filled in the inspector, because detection and the
		/// toggling methods loop over it.
		/// </summary>
		[Tooltip("parts will be calculated at runtime, disable to provide parts manual in inspector")]
		public bool autoDetectParts = true;
		[Tooltip("set true, if all parts have an alpha control component and shall be blendable")]
		public bool hasAlphaControl = true;
		[Tooltip("if true, all parts game objects will be disabled on start")]
		public bool disableAtStart = true;
		public List<GameObject> parts;
		public List<ControlAlpha> alphaControls;
	}

	[SerializeField]
	private List<SpecialAssecoir> specialAccesoirs;

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// ExecuteInEditMode makes this run in the editor as well as in play mode.
	/// </summary>
	private void Awake()
	{
		DetectSpecialAccesoirs();
		PrepareAccesoirTracker();
	}

	private void PrepareAccesoirTracker() {
		if (!accesoirTrackerPrepared) {
			accesoirTrackerPrepared = true;
			for (int i = 0; i < Accessoires.Count; i++) {
				CharacterAccessoire accessoire = Accessoires[i];
				// The local is declared inside the loop, so each lambda captures its own accessory
				// and not the last one.
				accessoire.Enable += (bool toOn) => OnAccesoirEnabledStateChanged(accessoire, toOn);
			}
		}
	}

	private void OnAccesoirEnabledStateChanged(CharacterAccessoire accessoire, bool toOn) {
		if (toOn) {
			// The Contains check keeps repeated enables from adding duplicates; Remove on an
			// absent entry does nothing.
			if (!enabledAccesoirs.Contains(accessoire))
				enabledAccesoirs.Add(accessoire);
		} else {
			enabledAccesoirs.Remove(accessoire);
		}
	}

	/// <summary>
	/// Created only in Init; Sitting and SittingBathtube both use it.
	/// </summary>
	private TweenRunner<FloatTween> TweenSitting;

	public void Init()
	{
		// The cloth set is applied before the bounds are read, so the bounds reflect the dressed
		// mesh.
		SetCloth("Default");
		var b = MeshRenderer.bounds;

		// For example, bounds 1 wide and 2 high give 0.5; a NaN or non-positive result reads back
		// as 1 through the getter.
		AspectRatio = b.size.x / b.size.y;

		RenderCamera.aspect = AspectRatio;

		// The width is truncated before halving: an aspect of 0.5 gives (int)512 / 2 = 256 by 512,
		// and an aspect of 1 gives 512 by 512, with a 24-bit depth buffer.
		rt = new RenderTexture((int)(1024 * AspectRatio) / 2, 512, 24);
		rt.antiAliasing = 8;

		TweenSitting = new TweenRunner<FloatTween>();
		TweenSitting.Init(this);

		SetLookDirection(DefaultLookDirection);

		RenderCamera.forceIntoRenderTexture = true;
		RenderCamera.targetTexture = rt;
	}

	private void Start()
	{
	}

	/// <summary>
	/// The H and G keys are debug shortcuts that set the local rotation to 78 degrees about Y and
	/// back to zero.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.H))
			SetRotation(new Vector3(0, 78, 0));
		if (Input.GetKeyDown(KeyCode.G))
			SetRotation(new Vector3(0, 0, 0));
	}

	#endregion

	#region Public Methods

	public void UseLegs(bool use)
	{
		int layerIDLeg = Animator.GetLayerIndex("Legs");
		if (use)
			Animator.SetLayerWeight(layerIDLeg, 1);
		else
			Animator.SetLayerWeight(layerIDLeg, 0);
	}

	/// <summary>
	/// A 0.5-long tween writes SitValue through its setter; when the value is already at the end
	/// the request is ignored.
	/// </summary>
	public void Sitting(bool sitting)
	{
		FloatTween tw;
		if (sitting && SitValue < 1)
		{
			tw = TweenExtensions.GetTween01(0.5f, x => SitValue = x);
			TweenSitting.StartTween(tw);
			return;
		}

		if (!sitting && SitValue > 0)
		{
			tw = TweenExtensions.GetTween10(0.5f, x => SitValue = x);
			TweenSitting.StartTween(tw);
		}
	}

	public void SittingBathtube(bool sittingBath)
	{
		FloatTween tw;
		if (sittingBath && SitBathValue < 1)
		{
			tw = TweenExtensions.GetTween01(0.5f, x => SitBathValue = x);
			TweenSitting.StartTween(tw);
			return;
		}

		if (!sittingBath && SitBathValue > 0)
		{
			tw = TweenExtensions.GetTween10(0.5f, x => SitBathValue = x);
			TweenSitting.StartTween(tw);
		}
	}

	/// <summary>
	/// This sets the local rotation, while SetLookDirection sets the world rotation.
	/// </summary>
	public void SetRotation(Vector3 rotation)
	{
		try
		{
			transform.localRotation = Quaternion.Euler(rotation);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Sit and SitBath share the Legs layer, so whichever setter ran last decides its weight; for
	/// example, setting SitBathValue to 0 turns the legs off even when SitValue is 1.
	/// </summary>
	private void Sit()
	{
		if (SitValue > 0)
			UseLegs(true);
		else
			UseLegs(false);

		Animator.SetFloat("Sit", SitValue);
	}

	private void SitBath()
	{
		if (SitBathValue > 0)
			UseLegs(true);
		else
			UseLegs(false);

		Animator.SetFloat("SitBath", SitBathValue);
	}

	public void WakeUp()
	{
		Animator.SetTrigger("WakeUp");
	}

	/// <summary>
	/// This only deactivates the accessory's GameObject and leaves enabledAccesoirs unchanged; an
	/// unknown name or a missing renderer is ignored silently.
	/// </summary>
	public void AnimationFinish(string elem)
	{
		var accesoirs = GetAccessoire(elem);
		if (accesoirs == null || accesoirs.MeshRenderer == null)
			return;

		accesoirs.MeshRenderer.gameObject.SetActive(false);
	}


	#endregion

	/// <summary>
	/// Returns the first accessory whose Name matches exactly, or null.
	/// </summary>
	public CharacterAccessoire GetAccessoire(string Accessoire)
	{
		var res = Accessoires.FirstOrDefault(x => x.Name == Accessoire);
		if (res != null)
			return res;

		return null;
	}

	public void SetCharacterScript(Character character)
	{
		characterScript = character;
	}

	/// <summary>
	/// SetCharacterScript must be called first, otherwise GetCharacter returns null here.
	/// </summary>
	public void Move()
	{
		Animator.SetBool("Walk", true);
		GetCharacter().Move();
	}

	public void MoveFinish()
	{
		Animator.SetBool("Walk", false);
	}

	public Character GetCharacter()
	{
		return characterScript;
	}

	[SerializeField]
	private Animator animator;

	/// <summary>
	/// Unlike Eyes, this looks only on this GameObject, not on its children.
	/// </summary>
	public Animator Animator {
		get {
			if (animator == null)
				animator = GetComponent<Animator>();
			return animator;
		}

		private set { animator = value; }
	}

	private RenderTexture rt;

	public RenderTexture Rt {
		get { return rt; }
	}

	[SerializeField]
	private float aspectRatio;

	public float AspectRatio {
		get {
			// Repairs an unset or invalid serialized value, so a zero or NaN ratio becomes 1.
			if (float.IsNaN(aspectRatio) || aspectRatio <= 0)
				aspectRatio = 1;
			return aspectRatio;
		}
		private set { aspectRatio = value; }
	}


	public Character.CharacterNames Name;

	public Camera RenderCamera;

	[Range(-1f, 1f)]
	public float RotationValue;
	public float MaxAngleOffset;

	public Material PantsMaterial;
	public Material BodyMaterial;

	/// <summary>
	/// These are world rotations about Y: Up 0, Right 90, Down 180, Left 270.
	/// </summary>
	public void SetLookDirection(LookDirection direction)
	{
		switch (direction) {
			case LookDirection.Up:
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
			break;
			case LookDirection.Down:
			transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
			break;
			case LookDirection.Left:
			transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
			break;
			case LookDirection.Right:
			transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			break;
		}

		activeLookDirection = direction;
	}

	/// <summary>
	/// The first style with a matching name is used; a missing list or name logs a warning and
	/// leaves the current blend as it is.
	/// </summary>
	public void SetHairStyle(string styleName) {
		if (hairStyles == null || hairStyles.Length <= 0) {
			Debug.LogWarning("SetHairStyle failed for character, please fix inspectopr setup and provide hair styles for character " + gameObject.name);
			return;
		}


		var item = hairStyles.Where(s => s.styleName == styleName).FirstOrDefault();
		if (item == null) {
			Debug.LogWarning("SetHairStyle failed, styleName: '" + styleName + "' not defined, please fix inspector setup for character " + gameObject.name);
			return;
		}
		// The string form is needed because StopCoroutine by name stops only coroutines started by
		// name; a running blend is cut off and the new one starts from the current value.
		StopCoroutine("SwitchHairStyleCoroutine");
		StartCoroutine("SwitchHairStyleCoroutine", item.blendValue);
	}

	private IEnumerator SwitchHairStyleCoroutine(float targetBlendValue)
	{
		float startValue = Animator.GetFloat(hairStyleBlendTreeValue);
		float duration = 0.4f;
		float t = 0f;
		float lerpValue = 0f;
		bool slowAtEnd = true;
		while (t < 1f) {
			// With 0.4 as the duration, t reaches 1 after about 0.4 seconds of frames.
			t += Time.deltaTime / duration;
			if (slowAtEnd) {
				// The square root eases out: at t = 0.25 the blend is already halfway.
				lerpValue = Mathf.Sqrt(t);
			} else {
				lerpValue = Mathf.Pow(t, 2);
			}
			Animator.SetFloat(hairStyleBlendTreeValue, Mathf.Lerp(startValue, targetBlendValue, lerpValue));
			yield return 0;
		}
		// The last step can overshoot t = 1, so the exact target is written once the loop ends.
		Animator.SetFloat(hairStyleBlendTreeValue, targetBlendValue);
	}

	public void ResetHairStyle() {
		SetHairStyle(defaulHairStylename);
	}

	private void DetectSpecialAccesoirs() {
		if (specialAccesoirsDetected)
			return;

		if (specialAccesoirs == null || specialAccesoirs.Count <= 0)
			return;

		specialAccesoirsDetected = true;
		// Passing true includes inactive children, so parts disabled earlier are still found.
		var transforms = gameObject.transform.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < specialAccesoirs.Count; i++) {
			if (specialAccesoirs[i] == null) {
				Debug.LogWarning("specialAccesoirs " + i + " corrupt, please fix inspector setup");
				continue;
			}

			specialAccesoirs[i].alphaControls = new List<ControlAlpha>();

			if (specialAccesoirs[i].autoDetectParts) {
				specialAccesoirs[i].parts = new List<GameObject>();
				for (int j = 0; j < transforms.Length; j++) {
					if (transforms[j].name.ToLower().StartsWith(specialAccesoirs[i].partsNameBase.ToLower())) {
						specialAccesoirs[i].parts.Add(transforms[j].gameObject);
					}
				}
			}

			if (specialAccesoirs[i].hasAlphaControl) {
				for (int partIndex = 0; partIndex < specialAccesoirs[i].parts.Count; partIndex++) {
					var controlAlpha = specialAccesoirs[i].parts[partIndex].GetComponent<ControlAlpha>();
					if (controlAlpha != null) {
						specialAccesoirs[i].alphaControls.Add(controlAlpha);
					}
				}
			}

			// The parts are switched off by key through GetSpecialAccesoir; with duplicate keys,
			// only the first entry's parts are affected.
			if (specialAccesoirs[i].disableAtStart) {
				SetSpecialAccesoirAktive(specialAccesoirs[i].key, false);
			}
		}
	}

	/// <summary>
	/// Returns the first entry with an exactly matching key, or null after logging a warning.
	/// </summary>
	public SpecialAssecoir GetSpecialAccesoir(string specialAccesoirKey) {

		if (specialAccesoirs == null || specialAccesoirs.Count <= 0) {
			Debug.LogWarning("SetSpecialAccesoirAktive '" + specialAccesoirKey + "' failed, no special accesoirs defined in inspector.");
			return null;
		}

		var item = specialAccesoirs.Where(s => s.key == specialAccesoirKey).FirstOrDefault();
		if (item == null) {
			Debug.LogWarning("SetSpecialAccesoirAktive '" + specialAccesoirKey + "' failed, no special accesoirs with that name found, please fix inspector setup.");
			return null;
		}
		return item;
	}

	/// <summary>
	/// Sets every listed part's GameObject active or inactive; an unknown key does nothing beyond
	/// the warning.
	/// </summary>
	public void SetSpecialAccesoirAktive(string specialAccesoirKey, bool setOn) {
		var item = GetSpecialAccesoir(specialAccesoirKey);
		if (item == null)
			return;

		Debug.Log("SetSpecialAccesoirAktive to " + setOn + " parts count: " + item.parts.Count);
		for (int i = 0; i < item.parts.Count; i++) {
			item.parts[i].SetActive(setOn);
		}
	}

	/// <summary>
	/// Only parts that had a ControlAlpha at detection time are faded; the others keep their alpha.
	/// </summary>
	public void SetSpecialAccesoirAlpha(string specialAccesoirKey, float alpha) {
		var item = GetSpecialAccesoir(specialAccesoirKey);
		if (item == null)
			return;

		for (int i = 0; i < item.alphaControls.Count; i++) {
			item.alphaControls[i].Alpha = alpha;
		}
	}
}
