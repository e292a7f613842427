/*
 * Builds a box tent from sprite quads and plays its animations. Setting Size calls Regenerate,
 * which rebuilds every part under a new "parts" child and records the quads in Parts and the
 * ribbon sprites in RibbonParts. OnEnable subscribes to the parent EntityBase: a confirm plays a
 * drop and squash, and a final click opens the tent. While the ribbon is shown an idle bounce
 * loops. Opening waits for the bounce to finish, grows shine rays, flings every part off as an
 * ObjectParticle, plays a burst and dust, and destroys the tent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TentGenerator : MonoBehaviour
{
	/// <summary>
	/// OnEnable assigns the parent EntityBase to this type, so that entity raises both events.
	/// </summary>
	public interface ITent
	{
		event System.Action OnFinalClick;
		event System.Action<bool> OnConfirm;
	}

	private const float RibbonFWD = 1f;
	/// <summary>
	/// Shine ray base angles span range degrees starting at -50, each jittered by up to random
	/// degrees; random is also the shine's spin speed in degrees per second.
	/// </summary>
	private const float range = 100;
	private const float random = 30;

	[Tooltip("Размер тента в клетках")]
	[SerializeField]
	Vector3 size = Vector3.zero;

	public Vector3 Size
	{
		get { return size; }
		// Rounds x and z up to whole cells with a floor of 1, keeps y, and rebuilds, e.g. (2.3, 4,
		// 0) becomes (3, 4, 1); setting the serialized field directly does not rebuild.
		set {
			value = new Vector3(
				Mathf.Max(Mathf.Ceil(value.x), 1),
				value.y,
				Mathf.Max(1, Mathf.Ceil(value.z))
				);
			size = value;
			Regenerate ();
		}
	}

	[Header("Tent")]
	public Sprite TentUp;
	public Sprite TentSide;
	public Sprite TentShadow;
	public GameObject ShadowBox;

	[Header("Ribbon")]
	public Sprite RibbonUp;
	public Sprite RibbonSide;
	public Sprite RibbonMain;

	public bool RibbonVisible
	{
		// The coroutines are started by name because StopCoroutine with a string stops only
		// coroutines started that way; before the first Regenerate this does nothing.
		set{
			if(RibbonParts == null)
				return;
			foreach(SpriteRenderer spr in RibbonParts)
				spr.gameObject.SetActive(value);
			if(value)
			{
				StartCoroutine("animateRibbon");
				StartCoroutine("animateIdle");
			}
			else
			{
				StopCoroutine("animateRibbon");
				StopCoroutine("animateIdle");
			}
		}
	}

	[Header("Misc")]
	public SpriteRenderer Shine;
	public SpriteRenderer ShinePart;
	public SpriteRenderer BoomEffect;
	public ParticleSystem DustEffect;

	/// <summary>
	/// Root of the generated parts; Trans3D ends up pointing at the same transform and is what the
	/// animations move and scale.
	/// </summary>
	Transform Trans;
	Transform Trans3D;
	Transform Insides;
	List<Transform> Parts;
	SpriteRenderer[] RibbonParts;

	ITent owner;

	/// <summary>
	/// isOpening lets the open sequence start once; waitAnimationFinished is false while an idle
	/// bounce is mid-cycle.
	/// </summary>
	bool isOpening = false;
	bool waitAnimationFinished = true;

	void OnEnable()
	{
		// Without a parent EntityBase the tent never reacts to clicks or confirms.
		EntityBase entityBase = GetComponentInParent<EntityBase>();
		if (entityBase == null)
			return;

		owner = entityBase;

		if (owner == null)
			return;
		owner.OnFinalClick += AnimateOpen;
		owner.OnConfirm += OnConfirm;
	}

	void OnConfirm(bool _confirmed)
	{
		if(_confirmed)
		{
			StartCoroutine(animatePut());
			StartCoroutine(ShakeAnimation());
		}
	}

	void OnDisable()
	{
		if (owner == null)
			return;
		owner.OnFinalClick -= AnimateOpen;
		owner.OnConfirm -= OnConfirm;
	}

	IEnumerator animatePut()
	{
		Vector3 init = Trans3D.localPosition;
		float time = 0;

		while(time < 1)
		{
			// time reaches 1 in about a third of a second; the height
			// 0.5*(0.8-((time-0.38)*1.497)^3) starts near 0.49 and lands near 0.
			Trans3D.localPosition = init + Vector3.up * (0.8f - Mathf.Pow((-0.38f + time) * 1.497f, 3)) * 0.5f;
			time += Time.deltaTime * 3;
			yield return null;
		}
		DustEffect.Play();
		Trans3D.localPosition = init;
		Trans3D.localScale = Vector3.one;
	}

	IEnumerator ShakeAnimation()
	{
		// Two half-sine squashes toward (1.2, 0.8, 1.2), lasting about 1/3 s and then 0.4 s.
		Vector3 deformDown = new Vector3(1.2f, 0.8f, 1.2f);
		float time = 0;
		float sin;
		while(time < 1)
		{
			sin = Mathf.Sin(time * Mathf.PI);
			Trans3D.localScale = Vector3.one * (1 - sin) + deformDown * sin;
			time += Time.deltaTime * 3;
			yield return null;
		}

		time = 0;
		while(time <= 1)
		{
			sin = Mathf.Sin(time * Mathf.PI);
			Trans3D.localScale = Vector3.one * (1 - sin) + deformDown * sin;
			time += Time.deltaTime * 2.5f;
			yield return null;
		}
	}

	// Анимация вертикальной ленточки
	IEnumerator animateRibbon()
	{
		float time = 0;
		while (time < 1)
		{
			Color clr = Color.white;
			// Alpha follows time, fading the ribbon in over one second; the loop below sets full
			// white because the last step stops below 1.
			clr.a = time;
			foreach (var part in RibbonParts)
				part.color = clr;
			time += Time.deltaTime;
			yield return null;
		}
		foreach (var part in RibbonParts)
			part.color = Color.white;
	}

	// Периодическая анимация
	IEnumerator animateIdle()
	{
		while (true)
		{
			// One cycle squashes, stretches while rising, is back at unit scale at the 0.8 peak,
			// falls, lands with a squash, then waits 2 to 4 s; opening waits for the flag set at
			// its end.
			waitAnimationFinished = false;
			float time = 0;
			Vector3 pos = Trans3D.localPosition;
			Vector3 deformDown = new Vector3(1.05f, 0.95f, 1.05f);
			Vector3 deformUp   = new Vector3(0.95f, 1.1f, 0.95f);
			float sin;
			while (time <= 0.5f)
			{
				sin = Mathf.Sin(time * Mathf.PI);
				Trans3D.localScale = Vector3.one * (1 - sin) + deformDown * sin;
				time += Time.deltaTime * 2;
				yield return null;
			}
			time = 0;
			while (time <= 0.2f)
			{
				// At time 0.2, sin(0.2*2.5π) is 1, so this phase ends fully at deformUp; height
				// follows sin(time*π)*0.8 across all airborne phases.
				sin = Mathf.Sin(time * Mathf.PI * 2.5f);
				Trans3D.localScale = deformDown * (1 - sin) + deformUp * sin;
				Trans3D.localPosition = pos + Vector3.up * Mathf.Sin (time * Mathf.PI) * 0.8f;
				time += Time.deltaTime * 1.5f;
				yield return null;
			}
			while (time <= 0.5f)
			{
				// Continues from time 0.2; at 0.5, (0.3*1.66667π) gives sin 1, so scale is back to
				// one at the peak.
				sin =  Mathf.Sin((time - 0.2f) * Mathf.PI * 1.66667f);
				Trans3D.localScale = deformUp * (1 - sin) + Vector3.one * sin;
				Trans3D.localPosition = pos + Vector3.up * Mathf.Sin (time * Mathf.PI) * 0.8f;
				time += Time.deltaTime * 1.5f;
				yield return null;
			}
			Trans3D.localScale = Vector3.one;
			while (time <= 1f)
			{
				Trans3D.localPosition = pos + Vector3.up * Mathf.Sin (time * Mathf.PI) * 0.8f;
				time += Time.deltaTime * 1.5f;
				yield return null;
			}
			time = 0;
			Trans3D.localPosition = pos;
			while (time <= 1)
			{
				sin = Mathf.Sin(time * Mathf.PI);
				Trans3D.localScale = Vector3.one * (1 - sin) + deformDown * sin;
				time += Time.deltaTime * 2.5f;
				yield return null;
			}
			Trans3D.localScale = Vector3.one;
			waitAnimationFinished = true;
			yield return new WaitForSeconds(Random.Range(2f, 4f));
		}
	}

	void AnimateOpen()
	{
		// Repeated final clicks start only one opening.
		if (isOpening)
			return;
		isOpening = true;
		StartCoroutine(animateOpen());
	}

	// Анимация открытия тента
	IEnumerator animateOpen()
	{
		// Lets the running bounce finish so opening starts from unit scale and rest position, then
		// stops the idle loop by name.
		while (!waitAnimationFinished)
			yield return null;

		StopCoroutine("animateIdle");

		Transform tr = Shine.transform;
		Material insidesMaterial = Insides.GetComponent<MeshRenderer>().material;
		SpriteRenderer[] shineParts = new SpriteRenderer[3];

		List<float> angles = new List<float>(shineParts.Length);
		// Base angles are 50, 0 and -50 (range 100 over two gaps), each shifted by up to ±30, e.g.
		// -50 + 12 = -38.
		for (int i = shineParts.Length - 1; i >= 0; i--)
			angles.Add(-50
				+ i * (range / (shineParts.Length - 1))
				+ Random.Range(-random, +random)
			);
		for (int i = shineParts.Length - 1; i >= 0; i--)
		{
			SpriteRenderer part = Instantiate(ShinePart.gameObject).GetComponent<SpriteRenderer>();
			part.transform.SetParent(transform, false);
			part.transform.localPosition = new Vector3(2, 0, 2);
			// Each ray takes a random remaining angle, which is then removed so no angle is used
			// twice.
			int index = Random.Range (0, angles.Count);
			part.transform.Rotate(0, 0, angles[index]);
			angles.RemoveAt(index);
			part.gameObject.SetActive(true);
			shineParts[i] = part;
		}

		var firstShinePartColor = shineParts[0].color;

		for (float t = 0;; t += Time.deltaTime * 1)
		{
			// After about one second the rays go, the parts fly off, the burst plays, and the tent
			// is destroyed once the dust stops.
			if (t > 1)
			{
				for (int i = shineParts.Length - 1; i >= 0; i--)
					Destroy(shineParts[i].gameObject);

				Trans.localScale = Vector3.one;
				// Разлетание элементов тента в разные стороны
				foreach (var part in Parts)
				{
					// Detaching to world space keeps the flying parts alive when the tent is
					// destroyed; each ObjectParticle removes its own part.
					part.SetParent(null, true);
					var op = part.gameObject.AddComponent<ObjectParticle>();
					op.Life = Random.Range(1.3f, 2.3f);
					op.AngleSpeed = Extensions.RandomXYZ(
						Vector3.one,
						-270,
						+270
					);
					// Outward speed grows with horizontal distance from the root, e.g. a part 1
					// unit off in x gets (5.5, 5.5, 0).
					op.Speed = new Vector3(
						part.position.x - Trans.position.x,
						0,
						part.position.z - Trans.position.z
					) * 5.5f
					+ Vector3.up * 5.5f;
					op.Gravity = Vector3.down * 8;
				}

				Destroy(Insides.gameObject);
				Transform blow = BoomEffect.transform;
				BoomEffect.gameObject.SetActive(true);
				Shine.gameObject.SetActive(true);

				DustEffect.Play();

				// a runs from 1 to π over about 2.14 s; burst scale 10*log2(sqrt(a-1)+1) is 0 at
				// the start and 10 at a=2, and its alpha is 1 at a=1.5 and 0 at a=2.
				for (float a=1; a <= Mathf.PI; a += Time.deltaTime*1)
				{
					blow.localScale = Vector3.one * Mathf.Log(Mathf.Sqrt(a - 1) + 1, 2) * 10;
					BoomEffect.color = new Color(1, 1, 1, 2 - (a - 1) * 2);

					tr.localScale = Vector3.one * Mathf.Sin(a) * 3;
					tr.Rotate(new Vector3(0, 0, Time.deltaTime * random), Space.World);
					yield return null;
				}

				while (DustEffect.isPlaying)
					yield return null;

				Destroy(gameObject);
				yield break;
			}
			// Pow(t, 0.2) puts most of the growth early: at t=0.1 about 0.63 of it is already
			// applied.
			Trans3D.localScale = Vector3.one + new Vector3(0.2f, 0.4f, 0.2f) * Mathf.Pow(t, 0.2f);
			insidesMaterial.color = Color.Lerp(firstShinePartColor, Color.white, t);
			for (int i = shineParts.Length - 1; i >= 0; i--)
			{
				// Rays light up in turn: tt = 4t - i, so ray 0 reaches 1 at t=0.25 and ray 2 at
				// t=0.75; beyond 1 tt grows a tenth as fast, and as tt goes from 0 to 1 the height
				// falls from 5 to 1.
				float tt = t * (shineParts.Length + 1) - i;
				tt = Mathf.Min(1, tt) + (Mathf.Max(tt, 1) - 1) * 0.1f;
				shineParts[i].color = Color.Lerp(firstShinePartColor, Color.white, tt);
				shineParts[i].transform.localScale = new Vector3(0.5f * tt, 1f / (Mathf.Min(1, tt) * 0.8f + 0.2f), 1);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Destroys the old root at once instead of at frame end, then adds one right side per started
	/// 4 units of x (x=5 gives 2), one left side per 4 of y, the top and five ribbon sprites.
	/// </summary>
	void Regenerate()
	{
		if (Trans != null)
			DestroyImmediate(Trans.gameObject);

		Trans = new GameObject("parts").transform;
		Trans.SetParent(transform, false);
		Trans.localPosition = Vector3.zero;
		Parts = new List<Transform>();

		Insides = MakeInsides();
		for (int i = 0; i < Size.x / 4; i ++)
			MakeSideRight(i, Size.z, TentSide);
		for (int i = 0; i < Size.y / 4; i ++)
			MakeSideLeft(i, Size.z, TentSide);
		MakeTop(TentUp);


		// The ribbon quads also go through MakePart, so they are in Parts and fly off on opening.
		RibbonParts = new SpriteRenderer[5];

		Transform tr = MakePart(RibbonSide, 0, 0);
		tr.localScale = new Vector3(0.7f, 1, System.Math.Min(size.z, 2f) * 0.5f);
		tr.localPosition = new Vector3(0.5f, 0.3f * size.x / 4 - 0.25f, -0.4f * size.y / 4 + 0.35f);
		RibbonParts[0] = tr.GetComponent<SpriteRenderer>();
		tr = MakePart(RibbonSide, 0, 0);
		tr.Rotate(0, -90, 0);
		tr.localScale = new Vector3(0.7f, System.Math.Min(size.z, 2f)  * 0.5f, 1);
		tr.localPosition = new Vector3(-0.4f * size.x / 4 + 0.35f, 0.4f * size.x / 4 - 0.4f, 0.5f);
		RibbonParts[1] = tr.GetComponent<SpriteRenderer>();

		tr = MakePart(RibbonUp, 0, 0);
		tr.localPosition = new Vector3(size.x * 0.1f - 0.1f, 1.2f, -0.2f);
		tr.Rotate(90, 0, 0);
		tr.localScale = new Vector3(0.8f, size.y * 0.125f, 1);
		RibbonParts[2] = tr.GetComponent<SpriteRenderer>();

		tr = MakePart(RibbonUp, 0, 0);
		tr.localPosition = new Vector3(-0.2f, 1.2f, size.x * 0.1f - 0.1f);
		tr.Rotate(-90, -90, 0);
		tr.localScale = new Vector3(0.8f, size.x * 0.125f, 1);
		RibbonParts[3] = tr.GetComponent<SpriteRenderer>();

		tr = MakePart(RibbonMain, 0, 0);
		tr.localPosition = new Vector3(Size.x * 0.1f - 0.25f, 1.3f, Size.y * 0.1f - 0.25f);
		tr.Rotate(0,45,0);
		tr.localScale = new Vector3(0.8f, 0.8f, 1);
		RibbonParts[4] = tr.GetComponent<SpriteRenderer>();

		Trans3D = Trans;

		// По-умолчанию ленты не видно
		RibbonVisible = false;
	}

	/// <summary>
	/// Trans and Parts must already be set, since the quad is parented to Trans, given the shared
	/// sprite material, placed at (_x, 0, _y) and added to Parts.
	/// </summary>
	Transform MakePart(Sprite _sprite, float _x, float _y)
	{
		GameObject part = new GameObject("part");
		Transform Tr = part.transform;
		SpriteRenderer Spr = part.AddComponent<SpriteRenderer>();
		Spr.sprite = _sprite;
		Spr.material = Materials.Get(MaterialType.Sprite);
		Tr.SetParent(Trans, false);
		Tr.localPosition = new Vector3(_x, 0, _y);
		Parts.Add(Tr);
		return Tr;
	}

	Transform MakeSideLeft(float _x, float _y, Sprite _image)
	{
		// Faces 90 or 270 degrees at random; for x=8 the first side sits at z 0.5, the next at
		// 1.2, each 0.9 wide.
		Transform Tr = MakePart(_image, 0, 0);
		Tr.Rotate(0, Choose(90, 270), 0);
		Tr.localPosition = new Vector3(
			0,
			0,
			-0.2f * (float)System.Math.Ceiling(size.x / 4) + 0.05f * size.x + 0.5f
		);
		Tr.localPosition += _x * new Vector3(
			0,
			0,
			Tr.localPosition.z + 0.2f
		);
		Tr.localScale = new Vector3(
			-0.3f * (float)System.Math.Ceiling(size.x / 4) + 0.05f * size.x + 1.1f,
			1,
			1
		);

		return Tr;
	}

	Transform MakeSideRight(float _x, float _y, Sprite _image)
	{
		Transform Tr = MakePart(_image, 0.5f + _x, 0);

		Tr.localPosition = new Vector3(
			-0.2f * (float)System.Math.Ceiling(size.y / 4) + 0.05f * size.y + 0.5f,
			0,
			0
		);
		Tr.localPosition += _x * new Vector3(
			Tr.localPosition.x + 0.2f,
			0,
			0
		);
		Tr.localScale = new Vector3(
			-0.3f * (float)System.Math.Ceiling(size.y / 4) + 0.05f * size.y + 1.1f,
			1,
			1
		);
		return Tr;
	}

	Transform MakeTop(Sprite _image)
	{
		Transform Tr = MakePart(_image, 0, 0);
		// Height is min(z, 2) + 0.035x - 1.14, e.g. z=2, x=8 gives 1.14; the flat quad is turned
		// 180 degrees at random.
		Tr.localPosition = new Vector3(
			size.x * 0.1f + 0.1f,
			System.Math.Min(size.z, 2) + size.x * 0.14f / 4 - 1.14f,
			size.y * 0.1f + 0.1f
		);
		Tr.Rotate(90, Choose(0, 180), 0);
		Tr.localScale = new Vector3(size.x * 0.25f, Size.y * 0.25f, 1);
		return Tr;
	}

	Transform MakeInsides()
	{
		// Clones ShadowBox as the inner box; opening tints its material and destroys it.
		GameObject insides = Instantiate(ShadowBox);
		Transform Tr = insides.transform;
		Tr.SetParent(Trans, false);
		Tr.localPosition = new Vector3(
			0.25f * size.x / 2,
			0.5f,
			0.25f * size.y / 2
		);
		Tr.localScale = new Vector3(
			size.x * 0.23f,
			1,
			size.y * 0.23f
		);
		return Tr;
	}

	T Choose<T>(params T[] _values)
	{
		// The int overload of Random.Range excludes its upper bound, so each value is equally
		// likely; _values must not be empty.
		int index = Random.Range(0, _values.Length);
		return _values[index];
	}
}
