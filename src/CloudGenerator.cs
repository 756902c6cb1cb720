/*
 * Spawns and owns a row of Cloud objects parented under this object, spread evenly along the path
 * from StartPosition to EndPosition. Start creates them only when Prearm is set, and OnDisable
 * destroys every tracked cloud and clears the list. While they move, the clouds read Config,
 * MinSpeed, MaxSpeed, RandomY and the two positions back from this generator.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudGenerator : MonoBehaviour
{
    public CloudConfig Config;

    public Cloud CloudPrefab;
    public List<Cloud> Clouds = new List<Cloud>();
    public bool DisableInput = false;
    public bool Prearm;

    public float MaxClouds;

    public float MinSpeed;

    public float MaxSpeed;

    public float MinY;

    public float MaxY;

    public Vector3 StartPosition;

    public Vector3 EndPosition;

    [SerializeField]
    [Tooltip("will set sorting component dirty to force recalculation of sprite orders when new cloud is created")]
    private bool invalidateOrderOnCloudSpawn = false;
    [SerializeField]
    private Animator animator;
    public Animator Animator
    {
        get
        {
            // Looked up on first use when the serialized reference is unset, then cached.
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    private SortingComponent sortingComponent;

    // Use this for initialization
    void Start()
    {
        if (Prearm)
        {
            GenerateClouds();
        }
    }

    private void OnDisable()
    {
        foreach (var item in Clouds)
        {
            Destroy(item.gameObject);
        }
        Clouds.Clear();
    }
    private void InitCloud(float pos)
    {
        if (sortingComponent == null)
        {
            sortingComponent = GetComponent<SortingComponent>();
        }
        // RequireComponent on Cloud makes Unity add the SpriteRenderer and BoxCollider2D here, so
        // the collider lookup below finds one.
        var go = new GameObject("cloud", typeof(Cloud));
        var cloud = go.GetComponent<Cloud>();
        cloud.DisableInput = DisableInput;
        if (DisableInput)
        {
            var collider = go.GetComponent<Collider2D>();
            if (collider != null)
            {
                collider.enabled = false;
            }
        }

        var audioRef = AudioReference.GetMiscReferences();
        if (audioRef == null)
        {
            Debug.LogWarning("no audioReference found, can't prvovide cloud tab sound.");
        }
        else
        {
            cloud.TapSound = audioRef.GetAudioClip("outside_clouds_tab");
        }
        
        
        cloud.OffsetPivotPoint = new Vector3(0, 1, 0);
        // Init must come before SetPosition, which interpolates through this generator's
        // positions.
        cloud.Init(this);
        Clouds.Add(cloud);
        // Parenting before SetPosition makes the localPosition it writes relative to this
        // generator.
        go.transform.SetParent(transform);
        
        var randomY = RandomY();
        var randomX = pos;
        cloud.SetPosition(randomX, randomY);

        if (invalidateOrderOnCloudSpawn)
        {
            if (sortingComponent != null)
            {
                sortingComponent.SetDirty();
            }
            else
            {
                Debug.LogWarning("cloud generator " + gameObject.name + " is missing sorting component, gameobject: " + gameObject.name + " can't apply invalidateOrderOnCloudSpawn");
                // Clearing the flag makes the warning appear once instead of on every spawn.
                invalidateOrderOnCloudSpawn = false;
            }
        }

    }

    public float RandomY()
    {
        return Random.Range(MinY, MaxY);
    }
    private void GenerateClouds()
    {
        // MaxClouds is a float, so the loop runs MaxClouds times rounded up. With 4 the clouds
        // start at 0, 0.25, 0.5 and 0.75 along the path; with 2.5 they start at 0, 0.4 and 0.8.
        for (int i = 0; i < MaxClouds; i++)
        {
            InitCloud(1.0f / MaxClouds * (i));
        }
    }

    private void OnDrawGizmos()
    {
    }
}
