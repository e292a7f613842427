/*
 * Converts positions between world and screen space using this object's RectTransform and a camera
 * found under its parent, and spawns icon particles from the "particles" pool.
 * SetupResourceParticles textures a pooled particle with a sprite's region and, with a StoreIcon
 * target, animates that icon on each hit and raises OnAnimationEnd with the sprite's name on the
 * last hit.
 */
using System;
using UnityEngine;

public class HUD : MonoBehaviour
{
    public static HUD instance;
    public static event Action<string> OnAnimationEnd;

    [SerializeField] private Transform particlePrefab;
    RectTransform _rect;
    Camera _camera;

    int particleCount;

    public Vector3 WorldToScreen(Vector3 worldCoord)
    {
        return RectTransformUtility.WorldToScreenPoint(_camera, worldCoord);
    }

    public Vector3 ScreenToWorld(Vector3 uiCoord)
    {
        Vector3 result;
        // The result is the point on this rectangle's plane that lies under the screen position.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, uiCoord, _camera, out result);
        return result;
    }

    public Vector3 WorldToLocal(Vector3 worldCoord)
    {
        return _rect.InverseTransformPoint(worldCoord);
    }

    void Awake()
    {
        instance = this;
        _rect = GetComponent<RectTransform>();
        // The camera is searched for among the children of the parent, so this object needs a
        // parent.
        _camera = transform.parent.GetComponentInChildren<Camera>();
    }
    void OnDestroy()
    {
        instance = null;
    }

    public Transform SetupResourceParticles(Sprite icon, Vector3 position, int count, StoreIcon target)
    {
        // A zero count or a missing icon spawns nothing and returns null; negative counts still
        // pass this check.
        if (count == 0 || icon == null)
        {
            return null;
        }

        var particle = SpawnResourceParticle(position, icon);
        if (target)
        {
            particle.Set(
                target: target.transform,
                amount: count,
                onParticleHit: () =>
                {
                    target.DoTween(false);
                },
                onLastParticleHit: () =>
                {
                    target.DoTween(true);
                    OnAnimationEnd.Execute(icon.name);
                }
                );
        }
        else
        {
            // With no target and a default position, Set starts no attraction coroutine; the
            // particles are still emitted.
            particle.Set(
                target: null,
                amount: count
                );
        }

        return particle.transform;
    }

    AttractedParticles SpawnResourceParticle(Vector3 position, Sprite icon)
    {
        var particle = PoolManager.Pools["particles"].Spawn(particlePrefab, position, Quaternion.identity).GetComponent<AttractedParticles>();
        // Reading Renderer.material gives this renderer its own material instance, so the texture
        // changes affect only this particle.
        var mat = particle.GetComponent<Renderer>().material;
        mat.mainTexture = icon.texture;
        // The rect's min and size become offset and scale so that only the sprite's region of a
        // shared texture shows.
        var uvs = icon.UVs();
        mat.mainTextureOffset = uvs.min;
        mat.mainTextureScale = uvs.size;

        return particle;
    }
}
