/*
 * Drives one tappable cloud that drifts along its generator's start-to-end X range and wraps back
 * to the start when it reaches the end. CloudGenerator calls Init and then SetPosition, which
 * starts the MoveCloud coroutine; each frame the coroutine advances the normalized CloudPosition,
 * and its setter clamps the value and moves the transform. A tap runs Show, which swaps in the
 * hidden animal sprite and draws the next one. Reset, near either end of the path, turns a shown
 * animal back into a cloud with a fresh speed and height.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer), typeof(BoxCollider2D))]
public class Cloud : Element
{
    private CloudGenerator generator;
    private Sprite Animal;
    public AudioClip TapSound;
    private PlayAudio _playAudio;

    private bool showAnimal =false;

    public void Init(CloudGenerator generator)
    {
        this.generator = generator;
        // The sprite must be set before its bounds are read below, so that the collider matches
        // the cloud that was picked.
        GetComponent<SpriteRenderer>().sprite = generator.Config.RandomSprite();
        Animal = generator.Config.RandomAnimal();
        transform.localScale = new Vector3(generator.Config.BaseScale, generator.Config.BaseScale, generator.Config.BaseScale);
        Vector2 spriteBounds = gameObject.GetComponent<SpriteRenderer>().sprite.bounds.size;
        gameObject.GetComponent<BoxCollider2D>().size = spriteBounds;
        gameObject.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0);
    }

    private float cloudPosition;

    public float CloudPosition
    {
        get { return cloudPosition; }
        set
        {
            // Clamping keeps the cloud between the start and end points; a value pushed past 1
            // lands on exactly 1, which MoveCloud then wraps to 0.
            cloudPosition = Mathf.Clamp01(value);
            UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        transform.localPosition = new Vector3(getX(CloudPosition), transform.localPosition.y, 1);
    }

    private float getX(float value)
    {
        // Only X is interpolated: 0 gives StartPosition.x, 0.5 the midpoint and 1 EndPosition.x.
        return Mathf.Lerp(generator.StartPosition.x, generator.EndPosition.x, value);
    }

    System.Collections.IEnumerator MoveCloud(float randomX)
    {
        CloudPosition = randomX;

        while (true)
        {
            // speed is a fraction of the path per second, so at 0.05 a crossing takes 20 seconds.
            // The first step runs inside StartCoroutine, before SetPosition assigns speed, so it
            // moves by whatever speed held then.
            CloudPosition += Time.deltaTime * speed;

            if (CloudPosition >= 1)
            {
                CloudPosition = 0;
            }

            // Both checks fire within 0.01 of an end, possibly on several frames; Reset acts only
            // once per pass because it clears showAnimal.
            if (Mathf.Abs(CloudPosition - 1) < 0.01)
            {
                Reset();
            }

            if (Mathf.Abs(CloudPosition) < 0.01)
            {
                Reset();
            }

            randomX = 0;
           
            yield return null;
        }
    }

    float speed;

    public override void OnClick(Vector2 position)
    {
        Show();
        base.OnClick(position);
    }

    ParticleSystem cloudParticle;
    private PlayAudio GetPlayAudio()
    {
        if (_playAudio == null)
        {
            _playAudio = GetComponent<PlayAudio>();
        }

        if (_playAudio == null)
        {
            _playAudio = gameObject.AddComponent<PlayAudio>();
        }

        return _playAudio;
    }

    public void Show()
    {
        // A null Animal means the config has no animal sprites, so tapping does nothing.
        if (Animal == null)
        {
            return;
        }

        if (TapSound != null)
        {
            Singleton<AudioEffectManager>.Instance.PlayAudioEffect(TapSound, false, false);
        }

        GetComponent<SpriteRenderer>().sprite = Animal;

        // The next tap shows another animal with probability 0.8 and a plain cloud sprite
        // otherwise; each loop rerolls while its pick matches the sprite now shown, unless its
        // list has only one entry.
        var rnd = Random.value;
        if (rnd < 0.8f)
        {
            do
            {
                Animal = generator.Config.RandomAnimal();
            } while (Animal == GetComponent<SpriteRenderer>().sprite && generator.Config.CloudAnimals.Count > 1);
        }
        else
        {
            do
            {
                Animal = generator.Config.RandomSprite();
            } while (Animal == GetComponent<SpriteRenderer>().sprite && generator.Config.CloudSprites.Count > 1);

        }

        // The particle system is instantiated once as a child and replayed on later taps.
        if (cloudParticle == null)
        {
            cloudParticle = Instantiate(generator.Config.CloudParticle, transform);
        }
        cloudParticle.gameObject.SetActive(true);
        cloudParticle.Play();

        showAnimal = true;
    }

    void Reset()
    {
        // Unity also calls a method named Reset when the component is added or reset in the
        // editor; Animal is null then, so this returns before generator is used.
        if (Animal == null)
        {
            return;
        }

        if (showAnimal)
        {
            GetComponent<SpriteRenderer>().sprite = generator.Config.RandomSprite();
            Animal = generator.Config.RandomAnimal();
            showAnimal = false;
            speed = Random.Range(generator.MinSpeed, generator.MaxSpeed);

            transform.localPosition = new Vector3(transform.localPosition.x, generator.RandomY(), 1);
        }
    }

    internal void SetPosition(float randomX, float randomY)
    {
        // Init must have run first, since getX reads the generator's positions.
        transform.localPosition = new Vector3(getX(randomX), randomY, 1f);
        StartCoroutine(MoveCloud(randomX));
        speed = Random.Range(generator.MinSpeed, generator.MaxSpeed);
    }
}
