/*
 * Represents one world on the level-select map: it holds its level cubes and the paths between
 * them, reports clicks through onSelect, and plays the drop, greying, selection and fireworks
 * effects the map asks for. OnValidate fills the child references in the editor, so those children
 * must exist before play.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public sealed class CampaignWorld : MonoBehaviour, Interactable
{
    [System.Serializable] public class Event : UnityEvent<CampaignWorld> { }
    public Event onSelect = new Event();

    [SerializeField] private WorldId worldId;
    [SerializeField] private LevelSelectPath[] paths;
    [SerializeField] private LevelSelectCube[] levels;
    [SerializeField] private InteractableMouseover mouseover;
    [SerializeField] private DropIn3D dropAnimation;
    [SerializeField] private GreyifyAnimation greyify;
    [SerializeField] private GameObject selectionOutline;
    [SerializeField] private LevelSelectChest chest;
    [SerializeField] private GameObject hideWhenColorful;
    [SerializeField] private GameObject[] fireworksPrefabs;

    public LevelEditor.PieceBundle unlocksPieceBundle;

    public LevelSelectTrophy trophy;
    public string trophyId;

    private bool inFocus = false;

    public void setInFocus(bool inFocus)
    {
        this.inFocus = inFocus;
        // Mouseover highlighting is off while the world is in focus.
        mouseover.enabled = !inFocus;
    }

    private void OnValidate()
    {
        paths = GetComponentsInChildren<LevelSelectPath>();
        levels = GetComponentsInChildren<LevelSelectCube>();
        mouseover = GetComponentInChildren<InteractableMouseover>();
        dropAnimation = GetComponentInChildren<DropIn3D>();        
        greyify = GetComponent<GreyifyAnimation>();
        trophy = GetComponentInChildren<LevelSelectTrophy>();

        if (selectionOutline == null)
            selectionOutline = transform.Find("Inverse box")?.gameObject;
        
        chest = GetComponentInChildren<LevelSelectChest>();

        // Keeps the object's name in step with its world id.
        name = "World " + worldId.id;
    }

    public WorldId getWorldId() => worldId;

    /// <summary>
    /// Linear search by exact direction; a path stored from 2 to 3 isn't found by getPath(3, 2),
    /// which returns null.
    /// </summary>
    public LevelSelectPath getPath(int from, int to)
    {
        for (var i = 0; i < paths.Length; i++)
        {
            var path = paths[i];
            if (path.levelFrom ==  from && path.levelTo == to)
                return path;
        }
        return null;
    }

    public bool containsLevel(LevelId levelId)
    {

        for (var i = 0; i < levels.Length; i++)
        {
            if (levels[i].getLevelId() == levelId)
                return true;
        }

        return false;
    }
    public LevelSelectCube[] getLevelCubes() => levels;
    public LevelSelectPath[] getLevelPaths() => paths;

    /// <summary>
    /// The click point is ignored; listeners receive this world.
    /// </summary>
    public void interact(Vector3 point) => 
        onSelect.Invoke(this);

    public void dropDownWorld(float delay, float duration, float amount)
    {
        dropAnimation.delay = delay;
        dropAnimation.amount = amount;
        dropAnimation.duration = duration;
        dropAnimation.perform(dropAnimation.delay, false);

        if (chest == null) return;
        var pop = chest.GetComponent<Pop>();
        if (pop == null) return;

        // The chest pops half a second after the drop ends: delay 1 and duration 2 pop it at 3.5
        // seconds. Without a chest or a Pop component only the drop plays.
        pop.perform(delay + duration + 0.5f, false);
    }

    public void setGrey(bool grey, bool animated)
    {
        if (greyify == null) return;
        // Animated greying starts with no delay; otherwise grey is set fully on (1) or off (0).
        if (animated)
            greyify.animate(grey, 0);
        else
            greyify.setGrey(grey ? 1 : 0);

        // This object is shown only while the world is grey.
        if (hideWhenColorful != null) hideWhenColorful.SetActive(grey);
    }

    public void setSelected(bool selected)
    {
        if (selectionOutline == null)
            return;

        selectionOutline.SetActive(selected);
    }
    
    /// <summary>
    /// Coroutine spawning count fireworks as children, each from a random prefab at a random point
    /// in the box collider's bounds raised 4 units, 0.2 to 0.5 seconds apart.
    /// </summary>
    public IEnumerator showFireworks(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var prefab = fireworksPrefabs[Random.Range(0, fireworksPrefabs.Length)];
            var position = randomPointInBounds(GetComponent<BoxCollider>().bounds) + (Vector3.up * 4);
            Instantiate(prefab, position, Quaternion.identity, transform);
            yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
        }
    }

    /// <summary>
    /// Each axis is drawn uniformly within the extents, so points fill the box.
    /// </summary>
    public Vector3 randomPointInBounds(Bounds bounds) =>
        bounds.center + new Vector3(
            Random.Range(-bounds.extents.x, bounds.extents.x),
            Random.Range(-bounds.extents.y, bounds.extents.y),
            Random.Range(-bounds.extents.z, bounds.extents.z)
        );
    public void setChestState(LevelSelectChest.State state) => 
        chest.setState(state);
}
