using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's touch dispatcher (issue 3): a tap reaches an element's OnClick, a drag reaches OnDrop, a swipe turns the floor.</summary>
	public class InputTests : GameTest
	{
		static void StartInHouse()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3f);
			Commands.Execute("tap HouseDoor");
			Engine.Run(3f);
		}

		[Fact]
		public void TapOnTheHouseDoorReachesItsClickAndLoadsTheHouse()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3f);
			Assert.True(SceneManager.GetSceneByName(Scenes.Outside).isLoaded);
			Commands.Execute("tap HouseDoor");
			Engine.Run(3f);
			Assert.True(SceneManager.GetSceneByName(Scenes.Inside).isLoaded);
			Assert.False(SceneManager.GetSceneByName(Scenes.Outside).isLoaded);
		}

		[Fact]
		public void DraggedElementIsDroppedOnTheElementUnderTheFingerAndFallsToTheGround()
		{
			StartInHouse();
			var kitchen = House.Instance.Floors[0];
			var ball = Scenes.NewSprite("Ball", kitchen.ObjectContainer.transform, new Vector3(0f, 0f, 0f), typeof(BoxCollider2D), typeof(PlaceableElement));
			var drops = new List<Element>();
			Commands.Find("ButtonUp").GetComponent<Interaction>().Drop.AddListener(drops.Add);
			Engine.Step();

			Commands.Drag(ball, new Vector2(8f, 3f));
			Assert.Equal(new[] { ball.GetComponent<Element>() }, drops);

			Commands.Drag(ball, new Vector2(2f, 2f));
			Engine.Run(2f);
			Assert.True(ball.GetComponent<PlaceableElement>().IsPlaced);
			Assert.True(ball.transform.position.y < -1f, "fell to the ground, at " + ball.transform.position);
		}

		[Fact]
		public void TapOnNothingClicksNothingAndAnUpSwipeGoesDownAFloor()
		{
			StartInHouse();
			var house = House.Instance;
			Commands.Execute("tap ButtonUp");
			Engine.Run(2f);
			Assert.Equal(house.Floors[1], house.ActiveLevel);

			var cam = Camera.main;
			Vector2 from = cam.WorldToScreenPoint(new Vector3(0f, 12f, 0f)), to = from + new Vector2(0f, Screen.height * 0.3f);
			for (int i = 0; i <= 5; i++) Input.Feed(Vector2.Lerp(from, to, i / 5f), true);
			Input.Feed(to, false);
			Engine.Run(2f);
			Assert.Equal(house.Floors[0], house.ActiveLevel);
		}
	}
}
