/*
 * Checks that PSEaser animates a page bound to an FSM node: entering the node plays its ease-ins,
 * and leaving plays its ease-outs before the page hides. Time comes only from PlayerLoop frames.
 * The assertions take 15 frames as about half of a one-second ease.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// An FSM with the nodes Home and Panel; the Panel page eases in when its node is entered and out when it is left.
public class EaseTests
{
	[Fact]
	public void EaseInOfAPageMovesScalesAndFadesItToItsPlaceAndItsEaseOutKeepsItShownUntilItEnds()
	{
		Scene.Reset();
		FSMNode home = Node("Home"), panel = Node("Panel");
		var root = ScriptableObject.CreateInstance<FSMRootContainer>();
		root.nodes.AddRange(new[] { home, panel });
		var ui = new GameObject("UI");
		// While UI is inactive the FSM, binding and easer can all be attached before any of them
		// start.
		ui.SetActive(false);
		var fsm = ui.AddComponent<FSM>();
		fsm.rootContainer = root;
		var page = new GameObject("Panel");
		page.transform.SetParent(ui.transform, false);
		var rect = page.AddComponent<RectTransform>();
		rect.localPosition = new Vector3(10, 0, 0);
		var binding = page.AddComponent<FSMUINodeBinding>();
		binding.source = panel;
		var easer = page.AddComponent<PSEaser>();
		// The position eases in from 300 below its place, the scale from zero, and the alpha after
		// a half-second delay.
		easer.easeIns = new List<PSEaseBase>
		{
			new PSEasePosition { relativePosition = new Vector2(0, -300), easeDuration = 1f, easeType = Ease.Linear },
			new PSEaseScale { absoluteScale = Vector3.zero, easeDuration = 1f },
			new PSEaseAlpha { easeDuration = 1f, delay = 0.5f },
		};
		ui.SetActive(true);
		PlayerLoop.Frame();

		panel.TraverseHereNonPersistent(fsm);
		PlayerLoop.Frames(15);
		// A linear ease from -300 to 0 is near -150 halfway through.
		Assert.InRange(rect.localPosition.y, -160f, -140f);
		Assert.InRange(rect.localScale.x, 0.1f, 0.9f);
		PlayerLoop.Frames(15);
		Assert.Equal(new Vector3(10, 0, 0), rect.localPosition);
		Assert.Equal(Vector3.one, rect.localScale);
		// At one second position and scale are done, but the alpha, delayed by half a second, is
		// only midway.
		Assert.InRange(page.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
		PlayerLoop.Frames(20);
		Assert.Equal(1f, page.GetComponent<CanvasGroup>().alpha);

		// leaving, the page stays shown while it eases out, then hides
		easer.easeOuts = new List<PSEaseBase> { new PSEasePosition { relativePosition = new Vector2(0, 300), easeDuration = 1f, easeType = Ease.Linear } };
		// This list replaces the easer's ease-outs after it has started, so its ease is
		// initialised with the rect here.
		easer.easeOuts[0].Init(rect);
		home.TraverseHereNonPersistent(fsm);
		PlayerLoop.Frames(15);
		Assert.True(page.activeSelf);
		// Moving linearly up toward +300, the page is near 150 halfway and still active. Once the
		// ease ends it is hidden.
		Assert.InRange(rect.localPosition.y, 140f, 160f);
		PlayerLoop.Frames(20);
		Assert.False(page.activeSelf);
	}

	static FSMNode Node(string name)
	{
		var node = ScriptableObject.CreateInstance<FSMNode>();
		node.name = name;
		return node;
	}
}
