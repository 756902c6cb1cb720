using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs F1–F12: seeds, watering, restore, lawn plants, mower, sand hill and shovel, sand, molehill, bushes, caterpillar, clouds, random sprites.</summary>
	public class GardenTests : GameTest
	{
		Level garden;

		Level StartGarden()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3);
			garden = GameManager.Instance.LevelManger.ActiveLevel;
			Assert.Equal("Garden", garden.name);
			Engine.Errors.Clear();
			return garden;
		}

		/// <summary>The item the bar creates when it is dragged out: the prefab in the active level, with its config.</summary>
		GameObject FromBar(ItemConfig config, Vector3 at)
		{
			var go = Object.Instantiate(config.Prefab, garden.transform);
			var item = go.GetComponent<PLaceableItem>();
			item.ItemConfig = config;
			item.baseParent = garden.transform;
			go.transform.position = at;
			Engine.Step();
			return go;
		}

		GameObject Place(ItemConfig config, float x, float y = 1f)
		{
			var go = FromBar(config, new Vector3(x, 3f, 0f));
			Commands.Drag(go, new Vector2(x, y));
			Engine.Run(1);
			return go;
		}

		static GameObject Child(GameObject go, string name) { return go.transform.Find(name).gameObject; }
		static string SpriteOf(GameObject go) { return go.GetComponent<SpriteRenderer>().sprite.name; }

		/// <summary>Tips the can with its stream over the point, as often as given.</summary>
		void Water(GameObject can, Vector2 point, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				Commands.Drag(can, point + new Vector2(-0.6f, 1.1f));
				Engine.Run(1);
			}
		}

		Seed RipeSeed(ItemConfig config, float x)
		{
			var seed = Place(config, x).GetComponent<Seed>();
			var can = FromBar(Scenes.WateringCanItem, new Vector3(x - 3f, 2f, 0f));
			for (int i = 0; i < 8 && !seed.IsMax; i++) Water(can, seed.transform.position);
			Assert.True(seed.IsMax);
			Object.Destroy(can);
			Engine.Step();
			return seed;
		}

		[Fact]
		public void SeedDroppedFromTheBarLandsAndWaitsAsASeed()
		{
			StartGarden();
			var seed = Place(Scenes.FlowerSeedItem, 0f);
			Assert.True(seed.transform.position.y < -1f);
			Assert.Equal("Flower_0", SpriteOf(seed));
			Assert.False(Child(seed, "Blossom").activeSelf);
			Engine.Run(5);
			Assert.Equal(0f, seed.GetComponent<Seed>().GrowFactor);
		}
	}
}
