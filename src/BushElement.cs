/*
 * Represents one cuttable piece of a bush. It adds up time while scissors overlap it. Once that
 * time exceeds MaxHits, the piece is flung off with a random impulse, its collider turns off, the
 * bush is told through OnElementDisable, and the piece hides itself 1.5 s later. Reset puts it
 * back at the pose recorded in Start.
 */
using UnityEngine;

public class BushElement : MonoBehaviour
{
    /// <summary>
    /// Seconds of contact needed to cut this piece. Bush.Start overwrites it.
    /// </summary>
    public int MaxHits;
    [SerializeField] public Bush bush;
    private ParticleSystem leafs;
    public ParticleSystem LeafsPrefab;

    public ParticleSystem Leafs
    {
        get
        {
            if (leafs == null)
            {
                // The leaf particles are created lazily as a sibling under the same parent, so
                // originPos is in the same local space.
                leafs = Instantiate(LeafsPrefab, transform.parent);
                leafs.gameObject.SetActive(true);
            }
          
         
            return leafs;
        }
    }

    private bool countTime;
    private float elapsedTime;

    private Vector3 originPos;
    private Quaternion origRot;

    private void Start()
    {
        originPos = this.transform.localPosition;
        origRot = this.transform.localRotation;
    }

    /// <summary>
    /// Gravity is set back to zero so the piece stays put, and the collider is turned on again so
    /// it can be cut once more.
    /// </summary>
    public void Reset()
    {
        transform.localPosition = originPos;
        transform.localRotation = origRot;
        Rigidbody2D rb = this.GetOrAddComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        GetComponent<Collider2D>().enabled = true;
        elapsedTime = 0;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Scissors scissors = collision.GetComponent<Scissors>();

        if (scissors != null)
        {
            countTime = true;
            
        }
    }

    /// <summary>
    /// Time is counted only while a trigger callback has flagged that scissors are present.
    /// </summary>
    private void Update()
    {
        if (countTime)
        {
            elapsedTime += Time.deltaTime;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        Scissors scissors = collision.GetComponent<Scissors>();

        if (scissors != null)
        {
            countTime = false;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        Scissors scissors = collision.GetComponent<Scissors>();

        if (scissors != null)
        {
            countTime = true;
            Leafs.gameObject.SetActive(true);
            // The particles are replayed at the piece's original spot on each overlap frame.
            Leafs.transform.localPosition = originPos;
            Leafs.Play();

            bush.OnCuttinStarted();

            // Turning the collider off ends the stay callbacks, so the bush is told only once per
            // cut.
            if (elapsedTime > MaxHits)
            {
                AddForce();
                GetComponent<Collider2D>().enabled = false;
                bush.OnElementDisable();
            }
        }
    }

    /// <summary>
    /// A gravity of 0.8 and an impulse of 4.2 in a random unit direction send the piece falling
    /// away.
    /// </summary>
    private void AddForce()
    {
        Rigidbody2D rb = this.GetOrAddComponent<Rigidbody2D>();
        rb.gravityScale = 0.8f;
        rb.AddForce(UnityEngine.Random.insideUnitCircle.normalized * 4.2f, ForceMode2D.Impulse);
        Invoke("DestroyAll",1.5f);
    }

    void DestroyAll()
    {
        this.gameObject.SetActive(false);
        Leafs.gameObject.SetActive(false);
    }
}
