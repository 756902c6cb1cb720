using UnityEngine;

/// <summary>
/// Something the mowing machine cuts when it drives over it.
/// </summary>
public interface IMowing
{
    void Crush(ParticleSystem leafs, AudioClip deleteClip = null);
}
