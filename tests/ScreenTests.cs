/*
 * Checks of the object pool, the FPS label, effect animation, name labels and the store's items,
 * each on a fresh scene with no one logged in. One frame is stepped first wherever the pool or the
 * store must already be set up.
 */
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class ScreenTests
{
	[Fact]
	public void PoolBuffersReusesAndClearsReturnedObjects()
	{
		Scene s = Fresh.Scene();
		s.Frames(1);
		GameObject container = Host.Scene.Single(x => x.name == "ObjectPool");
		// The pool keeps its buffered objects, inactive, as children of the ObjectPool object.
		// There are three "Player" objects.
		GameObject[] buffered = container.transform.Cast<Transform>().Select(x => x.gameObject).Where(x => x.name == "Player").ToArray();
		Assert.Equal(3, buffered.Length);
		Assert.All(buffered, x => Assert.False(x.activeSelf));

		GameObject first = ObjectPool.instance.GetObjectForType("Player", false, new Vector3(1f, 0f, 1f), Quaternion.identity);
		Assert.Same(buffered[0], first);
		Assert.True(first.activeInHierarchy);
		Assert.Equal(new Vector3(1f, 0f, 1f), first.transform.position);

		BelongItem bi = first.GetComponent<BelongItem>();
		bi.Belong = "owner";
		bi.Id = 5;
		bi.IsDeteted = true;
		// Returning an object to the pool deactivates it and resets its BelongItem to an empty
		// owner, id 0 and not deleted.
		ObjectPool.instance.PoolObject(first);
		Assert.False(first.activeSelf);
		Assert.Equal(string.Empty, bi.Belong);
		Assert.Equal(0, bi.Id);
		Assert.False(bi.IsDeteted);

		// These three calls use up the whole buffer, including the object returned above. Only the
		// fourth call has to create a new "Player" object.
		for (int i = 0; i < 3; i++)
			ObjectPool.instance.GetObjectForType("Player", false, Vector3.zero, Quaternion.identity);
		GameObject extra = ObjectPool.instance.GetObjectForType("Player", false, Vector3.zero, Quaternion.identity);
		Assert.DoesNotContain(extra, buffered);
		Assert.Equal("Player", extra.name);
		// With the flag set to true, an empty buffer gives null instead of a new object. A type
		// the pool does not know also gives null.
		Assert.Null(ObjectPool.instance.GetObjectForType("Player", true, Vector3.zero, Quaternion.identity));
		Assert.Null(ObjectPool.instance.GetObjectForType("Dragon", false, Vector3.zero, Quaternion.identity));
	}

	[Fact]
	public void FpsBoxShowsTheFrameRateScaledToTheScreen()
	{
		Scene s = Fresh.Scene();
		Screen.width = 1706;
		Screen.height = 952;
		// 33 steps of 1/32 s each make the label read 32. Its rectangle is scaled from the screen:
		// x is 0.45 × 1706 = 767.7, y is 0.01 × 952 = 9.52 and the width is 0.1 × 1706 = 170.6.
		s.Frames(33, 1f / 32f);
		GUIRecord box = GUI.Drawn.Single(x => x.Text.StartsWith("Fps"));
		Assert.Equal("Fps: 32", box.Text);
		Assert.Equal(0.45f * 1706, box.Rect.x, 2);
		Assert.Equal(0.01f * 952, box.Rect.y, 2);
		Assert.Equal(0.1f * 1706, box.Rect.width, 2);
	}

	[Fact]
	public void EffectPartsMoveAndLabelsLieFlatOverTheirHero()
	{
		Scene s = Fresh.Scene();
		s.Frames(1);
		GameObject course = ObjectPool.instance.GetObjectForType("CourseSpell", false, Vector3.zero, Quaternion.identity);
		Transform part1 = course.transform.Cast<Transform>().Single(x => x.GetComponent<CoursePart>().part == 1);
		Transform part4 = course.transform.Cast<Transform>().Single(x => x.GetComponent<CoursePart>().part == 4);
		s.Frames(5);
		// After five frames, parts 1 and 4 of the course spell sit 0.1 to either side. Five frames
		// later, part 1 is moving back towards the centre.
		Assert.Equal(0.1f, part1.localPosition.x, 3);
		Assert.Equal(-0.1f, part4.localPosition.x, 3);
		s.Frames(5);
		Assert.True(part1.localPosition.x < 0.05f);

		GameObject lightning = ObjectPool.instance.GetObjectForType("LightningSpell", false, Vector3.zero, Quaternion.identity);
		Transform spin = lightning.transform.Cast<Transform>().Single();
		s.Frames(1);
		// The lightning child turns 2300 degrees per second about its z axis, which is checked
		// over one step.
		Assert.True(Quaternion.AngleAxis(2300f * Scene.Step, Vector3.forward) == spin.localRotation);

		GameObject player = ObjectPool.instance.GetObjectForType("Player", false, new Vector3(2f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
		Assert.Equal(1.5f, player.GetComponent<Animation>()["Run"].speed);
		Transform label = player.transform.Cast<Transform>().Single(x => x.name == "name");
		// The name label lies flat, turned 90° about x relative to the hero.
		Assert.True(player.transform.rotation * Quaternion.AngleAxis(90f, Vector3.right) == label.rotation);
		label.parent = null;
		player.transform.position = new Vector3(3f, 1f, 4f);
		s.Frames(1);
		// Even when detached, the label follows the hero's x and z and sits 0.5 lower, here at (3,
		// 0.5, 4).
		Assert.Equal(new Vector3(3f, 0.5f, 4f), label.position);
	}

	[Fact]
	public void StoreHoldsTheCrystalCurrencyAndPacksAfterStart()
	{
		Scene s = Fresh.Scene();
		s.Frames(1);
		// The store's items are only registered after the first frame: one currency and two packs,
		// worth 1 and 5 crystals of that currency.
		Assert.IsType<VirtualCurrency>(SoomlaStore.GetItemByItemId("crystalCurrencies"));
		VirtualCurrencyPack one = (VirtualCurrencyPack)SoomlaStore.GetItemByItemId("crystal");
		VirtualCurrencyPack five = (VirtualCurrencyPack)SoomlaStore.GetItemByItemId("crystal_1");
		Assert.Equal(1, one.CurrencyAmount);
		Assert.Equal(5, five.CurrencyAmount);
		Assert.Equal("crystalCurrencies", five.CurrencyItemId);
	}
}
