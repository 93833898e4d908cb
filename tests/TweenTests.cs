using System;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class TweenTests : EngineTest
{
	[Fact]
	public void EasedTweenEndsOnTargetAfterItsDurationAndCompletesOnce()
	{
		var t = new GameObject("t").transform;
		int done = 0;
		t.DOScale(Vector3.one * 2f, 0.3f).SetEase(Ease.OutQuint).OnComplete(() => done++);
		EngineHost.RunFrames(14);
		Assert.Equal(0, done);
		EngineHost.RunFrames(1);
		Assert.Equal((1, 2f), (done, t.localScale.x));
	}

	[Fact]
	public void KilledTweenStopsWhereItIsAndCallsNothing()
	{
		var t = new GameObject("t").transform;
		int calls = 0;
		var tween = t.DOLocalMove(new Vector3(10f, 0f, 0f), 1f).SetEase(Ease.Linear).OnComplete(() => calls++);
		EngineHost.RunFrames(10);
		tween.Kill();
		EngineHost.RunFrames(100);
		Assert.Equal((0, 2f), (calls, MathF.Round(t.localPosition.x, 3)));
	}
}
