using System.Collections.Generic;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's touch dispatcher (issue 3): a drag reaches OnDrop (the door tap and the floor swipe are in RoomsAndSavesTests).</summary>
	public class InputTests : GameTest
	{
		[Fact]
		public void DraggedElementIsDroppedOnTheElementUnderTheFingerAndFallsToTheGround()
		{
			Play();
			ToHouse();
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
			Assert.Equal(-1f, ball.transform.position.y, 2);   // fell to the ground
		}
	}
}
