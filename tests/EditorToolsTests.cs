/*
 * Exercises two scene generators by setting their bool fields, stepping one frame and checking the
 * objects they built. The first fact takes a CleanupGameGenerator through its collider pass and
 * then its drager pass, and runs the drager pass twice to show that a rerun adds nothing. The
 * second fact has a UGUIToolsGenerator clone a tool prefab for each sprite and a ToolTargetSetting
 * list the colliders in the scene. It then gives each tool the colliders whose names contain that
 * tool's target name, and reruns both steps after a collider is destroyed.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorToolsTests
{
    static Slot AddSlot(Armature armature, string name, string display)
    {
        // Builds the slot with a child named after the display that holds a SpriteRenderer, whose
        // sprite is loaded from Resources under that name. The Slot component is added last, once
        // its children exist.
        var slot = new GameObject(name);
        slot.transform.SetParent(armature.transform);
        var d = new GameObject(display);
        d.transform.SetParent(slot.transform);
        d.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(display);
        return slot.AddComponent<Slot>();
    }

    [Fact]
    public void DragPassMakesColliderDragerAndOnePartnerTarget()
    {
        Driver.Reset();
        var armature = new GameObject("Room").AddComponent<Armature>();
        var cup = AddSlot(armature, "cup_drag_table", "cup");
        var table = AddSlot(armature, "cup_table", "table");
        var holder = new GameObject("gen");
        // The holder stays inactive while targetArmatures and arrowPrefab are set, so the
        // generator's Awake already sees them.
        holder.SetActive(false);
        var gen = holder.AddComponent<CleanupGameGenerator>();
        gen.targetArmatures = new[] { armature };
        gen.arrowPrefab = Driver.Asset("Arrow").transform;
        holder.SetActive(true);

        // Setting a flag and stepping one frame is enough for the pass to have run, as the asserts
        // after each Step show.
        gen.generateDragCollider = true;
        Driver.Step();
        // The collider is a new child named after the slot plus _drag. It is a disabled trigger on
        // the DragItem layer with a four-point path.
        var col = cup.transform.Find("cup_drag_table_drag").GetComponent<PolygonCollider2D>();
        Assert.True(col.isTrigger);
        Assert.False(col.enabled);
        Assert.Equal(LayerMask.NameToLayer("DragItem"), col.gameObject.layer);
        Assert.Equal(4, col.GetPath(0).Length);

        gen.generateDrager = true;
        Driver.Step();
        var drager = Assert.Single(gen.allDrager);
        Assert.Same(col.gameObject, drager.gameObject);
        Assert.Same(cup, drager.parentSlot);
        var drag = drager.GetComponent<SpriteDrag>();
        Assert.True(drag.releaseAutoBack);
        Assert.Equal(LayerMask.GetMask("DragItem"), drag.dragRayCastMask);
        Assert.Equal("cup_drag_table_trigger", drag.triggerPos.name);
        // The partner target is placed on cup_table, whose name is the drag slot's name without
        // _drag. It is a circle collider named with _dragtarget and holds an Arrow.
        var target = Assert.IsType<CircleCollider2D>(Assert.Single(gen.allTarget));
        Assert.Same(table.transform, target.transform.parent);
        Assert.Equal("cup_table_dragtarget", target.name);
        Assert.NotNull(target.transform.Find("Arrow"));
        Assert.Same(table.transform.Find("table"), table.currentDisplay.transform);

        // On the second drager pass there is still one drager and one target, and table keeps two
        // children: its display and the single target.
        gen.generateDrager = true;
        Driver.Step();
        Assert.Single(gen.allDrager);
        Assert.Single(gen.allTarget);
        Assert.Equal(2, table.transform.childCount);
        Assert.Empty(Driver.Errors);
    }

    [Fact]
    public void GeneratedToolsGetTheCollidersWhoseNamesContainTheirTargetName()
    {
        Driver.Reset();
        var prefab = Driver.Asset("Tool");
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<Image>();
        var display = new GameObject("Display").AddComponent<RectTransform>();
        display.gameObject.AddComponent<Image>();
        display.SetParent(prefab.transform, false);
        // Set to (1, 1) so the assert below can show that generated tools get a zero offset.
        prefab.AddComponent<UGUIDrag>().dragOffset = new Vector2(1, 1);
        prefab.AddComponent<CollisionTriggerTool>();
        var tools = new GameObject("Tools").AddComponent<UGUIToolsGenerator>();
        tools.toolPrefab = prefab.transform;
        tools.toolSprites = new[] { Resources.Load<Sprite>("my_saw"), Resources.Load<Sprite>("sponge") };
        tools.startGenerate = true;
        var room = new GameObject("Room");
        foreach (var n in new[] { "Cup1", "Plate", "Cup2" })
        {
            var g = new GameObject(n);
            g.transform.SetParent(room.transform);
            g.AddComponent<BoxCollider2D>();
            // Cup2 gets no Arrow, which is why it is missing from the saw's dragging tips below.
            if (n != "Cup2")
                new GameObject("Arrow").transform.SetParent(g.transform);
        }
        // Floor lies outside Room yet appears in the checked names, so the check collects
        // colliders from the whole scene.
        new GameObject("Floor").AddComponent<BoxCollider2D>();
        var setting = new GameObject("setting").AddComponent<ToolTargetSetting>();
        setting.toolTargetNames = new string[0];
        setting.startCheck = true;
        Driver.Step();
        // Tool names come from the sprite names: my_saw becomes MysawTool and sponge becomes
        // SpongeTool.
        Assert.Equal(new[] { "MysawTool", "SpongeTool" }, setting.tools.Select(t => t.name));
        Assert.Equal(Vector2.zero, setting.tools[0].GetComponent<UGUIDrag>().dragOffset);
        Assert.Equal(new[] { "Cup1", "Plate", "Cup2", "Floor" }, setting.checkedToolTargetNames);

        // The check must have replaced the empty array, since writing index 0 or 1 of a
        // zero-length array would throw.
        setting.toolTargetNames[0] = "Cup";
        setting.toolTargetNames[1] = "Plate";
        setting.startSetupToolsTarget = true;
        Driver.Step();
        var saw = setting.tools[0].GetComponent<CollisionTriggerTool>();
        // Cup matches both Cup1 and Cup2 as a substring, and only a collider with an Arrow child
        // yields a dragging tip.
        Assert.Equal(new[] { "Cup1", "Cup2" }, saw.colliders.Select(c => c.name));
        Assert.Equal(new[] { "Cup1" }, saw.draggingTips.Select(t => t.parent.name));
        Assert.Equal("Plate", setting.tools[1].GetComponent<CollisionTriggerTool>().colliders.Single().name);

        // Once Cup2 is destroyed, both steps rerun, and Cup2 drops out of the checked names and
        // the saw's colliders. toolTarget maps Cup1 to index 0, the saw.
        Object.DestroyImmediate(GameObject.Find("Cup2"));
        setting.startCheck = setting.startSetupToolsTarget = true;
        Driver.Step();
        Assert.Equal(new[] { "Cup1", "Plate", "Floor" }, setting.checkedToolTargetNames);
        Assert.Equal(0, setting.toolTarget["Cup1"]);
        Assert.Equal(new[] { "Cup1" }, saw.colliders.Select(c => c.name));
        Assert.Empty(Driver.Errors);
    }
}
