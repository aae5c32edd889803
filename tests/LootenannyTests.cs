using System;
using System.Collections.Generic;
using System.Linq;
using audio;
using core;
using input;
using minigame.Lootenanny;
using player;
using player.init;
using shared;
using shared.move;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

// Lootenanny as its scene holds it, in the xy plane: a player with a 3x3 grid of cells at z 0, a cursor hand in
// front of it at z -1, three queue slots (proxies with their slot index) and a trash. Each item prefab is a
// kinematic block per cell at z 0 and, in the cursor's plane, the item's own box with a proxy that meets the hand.
public class LootenannyTests : IClassFixture<GameScene>, IDisposable {
    private readonly List<GameObject> built = new List<GameObject>();
    private readonly List<string> alerts = new List<string>();
    private readonly Pad pad = new Pad();
    private readonly PlayerProfile profile = new PlayerProfile(0);
    private LootenannyPlayer player;
    private LootenannyQueue queue;
    private Transform cursor;
    private LootenannyGridSpace[,] cells = new LootenannyGridSpace[3, 3];
    private AudioPlayerMessaged placedSfx;

    private class Pad : IInputSource {
        public bool A, B;
        public bool IsAButtonHit() { bool a = A; A = false; return a; }
        public bool IsBButtonHit() { bool b = B; B = false; return b; }
        public bool IsAButtonReleased() { return false; }
        public bool IsBButtonReleased() { return false; }
        public bool IsPauseButtonHit() { return false; }
        public bool IsPauseButtonReleased() { return false; }
        public float GetHorizontalInput() { return 0f; }
        public float GetVerticalInput() { return 0f; }
        public void Dispose() { }
        public void Undispose() { }
    }

    private class Recorder : IObserver {
        public Action<string> OnAlert;
        public void Alert(IObservable sender, string message) { OnAlert(message); }
    }

    public LootenannyTests(GameScene scene) {
        profile.SetInputSource(pad, PlayerProfile.PlayerType.Human);
    }

    public void Dispose() {
        profile.Dispose();
        built.ForEach(UnityEngine.Object.Destroy);
        Engine.Frame();
    }

    private GameObject Make(string name, Vector3 position, Transform parent, params Type[] components) {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        foreach (Type type in components) go.AddComponent(type);
        if (parent == null) built.Add(go);
        return go;
    }

    private static Collider Box(GameObject go, Vector3 size, Vector3 center = default(Vector3)) {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = true;
        return box;
    }

    /// <summary>An inactive item prefab of rarity index rarity, its blocks at these cell offsets.</summary>
    private GameObject Item(string name, int rarity, params Vector2[] blockPositions) {
        var root = Make(name, Vector3.zero, null);
        root.SetActive(false);
        root.AddComponent<CollisionProxy>();
        root.AddComponent<minigame.RendererGroup>();
        Set(root.AddComponent<shared.objectWith.Int>(), "value", rarity);
        Box(root, new Vector3(blockPositions.Length, 1f, 0.2f), new Vector3(0f, 0f, -1f));
        var item = root.AddComponent<LootenannyItem>();
        var blocks = blockPositions.Select(p => {
            var block = Make("Block", new Vector3(p.x - (blockPositions.Length - 1) / 2f, -p.y, 0f), root.transform, typeof(Rigidbody));
            block.GetComponent<Rigidbody>().isKinematic = true;
            block.AddComponent<SpriteRenderer>().sprite = new Sprite();
            Box(block, Vector3.one * 0.5f);
            return Set(block.AddComponent<LootenannyItemBlock>(), "parentItem", item);
        }).ToList();
        Set(item, "blocks", blocks);
        Set(item, "blockPositions", blockPositions.ToList());
        return root;
    }

    private void Build(params GameObject[] prefabs) {
        var controller = Make("Controller", Vector3.zero, null).AddComponent<LootenannyController>();
        placedSfx = Make("Placed", Vector3.zero, null).AddComponent<AudioPlayerMessaged>();
        placedSfx.AudioEventPath = "event:/Sfx/Hit";
        Set(placedSfx, "expectedMessages", new[] { "ItemPlacedInGrid" });
        Set(controller, "itemSFXPlayers", new List<AudioPlayerMessaged.ListOf> { new AudioPlayerMessaged.ListOf { list = new List<AudioPlayerMessaged> { placedSfx } } });

        var root = Make("Player", Vector3.zero, null);
        var grid = new List<LootenannyGridSpace.ListOf>();
        for (int y = 0; y < 3; y++) {
            grid.Add(new LootenannyGridSpace.ListOf());
            for (int x = 0; x < 3; x++) {
                var cell = Make("Cell", new Vector3(x, -y, 0f), root.transform);
                Box(cell, new Vector3(0.9f, 0.9f, 1f));
                cells[x, y] = Set(cell.AddComponent<LootenannyGridSpace>(), "spriteRenderer", cell.AddComponent<SpriteRenderer>());
                grid[y].gridSpaces.Add(cells[x, y]);
            }
        }
        var hand = Make("Cursor", new Vector3(5f, 0f, -1f), root.transform, typeof(Rigidbody), typeof(Pickupper), typeof(shared.move.Movement2D), typeof(Animator), typeof(PlayerHandAnimator));
        hand.GetComponent<Rigidbody>().isKinematic = true;
        Box(hand, Vector3.one * 0.2f);
        Make("Label", Vector3.zero, hand.transform, typeof(Canvas));
        cursor = hand.transform;

        queue = Make("Queue", new Vector3(0f, -5f, 0f), root.transform).AddComponent<LootenannyQueue>();
        var slots = Enumerable.Range(0, 3).Select(i => {
            var slot = Make("Slot", new Vector3(6f, -3f * i, 0f), queue.transform, typeof(CollisionProxy));
            Set(slot.GetComponent<CollisionProxy>(), "args", i.ToString());
            Box(slot, new Vector3(3f, 2f, 1f));
            return slot.transform;
        }).ToList();
        Set(queue, "targetItemPositions", slots);
        Set(queue, "spawnPositions", slots.Select(s => Make("Spawn", s.localPosition + Vector3.right * 4f, queue.transform).transform).ToList());

        var canvas = Make("ItemCanvas", Vector3.zero, root.transform).AddComponent<LootenannyItemCanvas>();
        Set(canvas, "nameText", Make("Name", Vector3.zero, canvas.transform, typeof(Text)).GetComponent<Text>());
        Set(canvas, "valueText", Make("Value", Vector3.zero, canvas.transform, typeof(Text)).GetComponent<Text>());
        var trash = Make("Trash", new Vector3(-4f, 0f, 0f), root.transform, typeof(Animator)).AddComponent<LootenannyTrash>();
        Box(trash.gameObject, new Vector3(2f, 2f, 1f));
        Set(Set(trash, "myAnimator", trash.GetComponent<Animator>()), "itemCanvas", canvas);

        var tick = Make("Tick", Vector3.zero, root.transform).AddComponent<AudioPlayer>();
        tick.AudioEventPath = "event:/Sfx/Hit";
        player = root.AddComponent<LootenannyPlayer>();
        var fields = new Dictionary<string, object> {
            { "itemStatsCanvas", canvas }, { "grid", grid }, { "cursor", hand.GetComponent<Pickupper>() },
            { "movementComponent", hand.GetComponent<shared.move.Movement2D>() }, { "itemQueue", queue },
            { "countSfxPlayer", tick }, { "audioPlayerContainer", Make("Audio", Vector3.one, root.transform).transform },
        };
        foreach (var field in fields) Set(player, field.Key, field.Value);
        Engine.Frame();
        player.Initialize(profile, prefabs);
        var recorder = new Recorder { OnAlert = alerts.Add };
        foreach (LootenannyItem item in queue.CurrentlyQueuedItems.Where(i => i != null)) item.AddObserver(recorder);
        Frames(1f); // the items slide into their slots
    }

    /// <summary>The hand goes there, then the buttons are pressed one frame each.</summary>
    private void Do(Vector3 at, bool a = true, bool b = false) {
        cursor.position = new Vector3(at.x, at.y, -1f);
        Frames(0.2f);
        pad.A = a;
        pad.B = b;
        Frames(0.3f);
        pad.A = false; // a press goes unread while the hand is disabled
    }

    [Fact]
    public void ItemsArePickedFromTheQueueRotatedPlacedOnFreeCellsOnlyOrTrashedAndEachSlotRefillsOnce() {
        core.Random.SetSeed(3);
        Build(Item("Sword", 4, new Vector2(0, 0), new Vector2(1, 0)), Item("Gem", 0, Vector2.zero), Item("Coin", 11, Vector2.zero),
            Item("Ring", 0, Vector2.zero), Item("Cup", 0, Vector2.zero));
        player.OnGameStart();
        LootenannyItem[] queued = queue.CurrentlyQueuedItems;
        LootenannyItem sword = queued[0], gem = queued[1], coin = queued[2];
        Assert.True(coin.transform.position == new Vector3(6f, -11f, 0f));
        Assert.Equal(new Color32(100, 100, 100, 255), (Color32)gem.FirstBlock.ItemColor); // bronze
        Do(Vector3.zero, a: false, b: true); // B with an empty hand: nothing to rotate

        // the gem from slot 1 onto cell (1, 1): its slot gets the next item, and its own renderers hide
        Do(gem.transform.position);
        Assert.Same(gem, player.HeldItemCurrent);
        Do(new Vector3(1f, -1f, 0f));
        Assert.Null(player.HeldItemCurrent);
        Assert.Same(gem, cells[1, 1].CurrentPlacedBlock.ParentItem);
        Assert.False(gem.FirstBlock.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Playing(Instance(placedSfx)));
        Assert.Equal("Ring", queue.CurrentlyQueuedItems[1].name.Replace("(Clone)", ""));

        // the sword is labelled and turned upright with B; over the gem's cell it is refused and the cell shows red
        Do(sword.transform.position);
        Text[] label = player.GetComponentsInChildren<Text>();
        Assert.Matches("(Average|Plain|Uninteresting)", label[0].text);
        Assert.Equal("300G", label[1].text);
        Do(sword.transform.position, a: false, b: true);
        Assert.Equal(1, sword.NumTimesRotated);
        Do(new Vector3(1f, -1.5f, 0f));
        Assert.Same(sword, player.HeldItemCurrent);
        Assert.Equal(Color.red, cells[1, 1].GetComponent<SpriteRenderer>().color);
        Do(new Vector3(2.2f, -0.4f, 0f)); // snapped to the cells (2, 0) and (2, 1)
        Assert.Equal(new Vector3(2f, -0.5f, 0f), sword.transform.position);
        Assert.Same(sword, cells[2, 0].CurrentPlacedBlock.ParentItem);
        Assert.Same(sword, cells[2, 1].CurrentPlacedBlock.ParentItem);
        Assert.Equal("Cup", queue.CurrentlyQueuedItems[0].name.Replace("(Clone)", ""));

        // the coin goes in the trash; so does the gem, taken back from the grid, without a second refill
        Do(coin.transform.position);
        Do(new Vector3(-4f, 0f, 0f));
        Assert.True(coin == null);
        Do(new Vector3(1f, -1f, 0f));
        Assert.False(cells[1, 1].hasBlock);
        Do(new Vector3(-4f, 0f, 0f));
        Assert.True(gem == null);
        Assert.Equal(new[] { "Cup(Clone)", "Ring(Clone)", null }, queue.CurrentlyQueuedItems.Select(i => i?.name));
        Assert.Equal(new[] { "ItemPickedUp", "ItemPlacedInGrid", "ItemPickedUp", "ItemRotated", "ItemPlacedInGrid",
            "ItemPickedUp", "ItemPlacedInTrash", "ItemPickedUp", "ItemPlacedInTrash" }, alerts);
    }

    [Fact]
    public void ThePlayerTakesInputInTheIntroAndTheGameAnimatesItsHandPlacesTheHeldItemAtTheEndAndCountsItsScore() {
        Build(Item("Gem", 0, Vector2.zero), Item("Sword", 4, new Vector2(0, 0), new Vector2(1, 0))); // too few for the 3 slots
        LootenannyItem gem = queue.CurrentlyQueuedItems[0], sword = queue.CurrentlyQueuedItems[1];
        var hand = cursor.GetComponent<Animator>();
        Func<string> handState = () => new[] { "Idle", "CanGrab", "IsHolding" }.Single(hand.GetBool);

        // the intro lets the hand move and sounds come from the origin; its end stops both
        player.OnIntroStart();
        Assert.Equal(Vector3.zero, Get<Transform>(player, "audioPlayerContainer").position);
        player.OnIntroEnd();
        Assert.Equal(Vector3.zero, Get<Transform>(player, "audioPlayerContainer").localPosition);
        Do(gem.transform.position);
        Assert.Equal("CanGrab", handState());
        Assert.Null(player.HeldItemCurrent);

        // in the game the hand grabs, holds and lets go; another observable's alert does not move the hand
        player.OnGameStart();
        Do(gem.transform.position);
        Assert.Equal("IsHolding", handState());
        player.Alert(gem, "OnNotOverPickuppable");
        Assert.Equal("IsHolding", handState());
        Do(gem.transform.position + new Vector3(0.4f, 0.3f, 0f)); // let go over its own slot: back in its place
        Assert.Equal(("CanGrab", "ItemPlacedInQueue"), (handState(), alerts.Last()));
        Assert.True(gem.transform.position == new Vector3(6f, -5f, 0f));
        Do(gem.transform.position);
        Do(Vector3.zero);
        Do(new Vector3(1f, 1f, 0f), a: false);
        Assert.Equal("Idle", handState());

        // the sword still held over free cells when the game ends is placed there, and the input stops
        Do(sword.transform.position);
        Do(new Vector3(1.5f, 0f, 0f), a: false);
        player.OnGameEnd();
        Assert.False(cursor.GetComponentInChildren<Canvas>(true).gameObject.activeSelf);
        Frames(0.2f);
        Assert.Same(sword, cells[2, 0].CurrentPlacedBlock.ParentItem);
        pad.B = true;
        Frames(0.2f);
        Assert.Equal(0, sword.NumTimesRotated);

        // the count pops out each item's value over its first cell with a tick, and reports the total
        (int score, int index) reported = (-1, -1);
        player.StartCoroutine(player.AnimateScore((score, index) => reported = (score, index)));
        Assert.Equal("25", cells[0, 0].GetComponentInChildren<Text>().text);
        Assert.True(Playing(Instance(Get<AudioPlayer>(player, "countSfxPlayer"))));
        Frames(0.5f);
        Assert.Equal("300", cells[1, 0].GetComponentInChildren<Text>().text);
        Assert.Equal(new[] { "Total", "325G" }, Get<LootenannyItemCanvas>(player, "itemStatsCanvas").GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.False(cells[2, 0].hasBlock);
        Frames(1.2f);
        Assert.Equal((-1, -1), reported); // a second after the last item
        Frames(0.4f);
        Assert.Equal((325, 0), reported);
    }
}
