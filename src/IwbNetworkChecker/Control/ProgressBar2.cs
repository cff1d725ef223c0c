/*
 * Shows progress as a fraction of a maximum count by driving the frame animation of the base
 * ParaParaAnime class. Setting CountMax or CurrentProgress to a new value stores it and calls
 * Start. make_story rebuilds the first storyboard child with three discrete key frames.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Garnovo.IwbNetworkChecker.Control
{
  /// <summary>
  /// 原因不明だが、 ProgressCountが増えると、アニメーションするたびに1PaPaすだけ
  /// ずらしていく動作になる。
  /// 3Pata分、ずらしてから最終位置合わせにする必要がある
  /// </summary>
  public class ProgressBar2 : ParaParaAnime
  {
    private static readonly DependencyProperty FrameCountMax =
       DependencyProperty.Register("CountMax", typeof(uint), typeof(ProgressBar2), new FrameworkPropertyMetadata((uint)0));
    private static readonly DependencyProperty FrameCurrentProgress =
       DependencyProperty.Register("CurrentProgress", typeof(uint), typeof(ProgressBar2), new FrameworkPropertyMetadata((uint)0, null));

    /// <summary>
    /// CountMaxを設定　CurrentProgressを100%
    /// </summary>
    public uint CountMax
    {
      private get { return (uint)GetValue(FrameCountMax); }
      set {
        // Setting the same value again returns without restarting the animation.
        if (this.CountMax == value) {
          return;
        }
        SetValue(FrameCountMax, value);
        this.Start();
      }
    }

    /// <summary>
    /// 進捗率を設定　現在の進捗率
    /// </summary>
    public uint CurrentProgress
    {
      private get { return (uint)GetValue(FrameCurrentProgress); }
      set {
        if (this.CurrentProgress == value) {
          return;
        }
        SetValue(FrameCurrentProgress, value);
        this.Start();
      }
    }

    /// <summary>
    /// Column設定
    /// </summary>
    protected override void make_story()
    {
      // A zero maximum skips building frames, which avoids division by zero below.
      if (this.CountMax <= 0) {
        return;
      }

      // Column
      DoubleAnimationUsingKeyFrames column = this._storyBoard.Children[0] as DoubleAnimationUsingKeyFrames;
      column.KeyFrames.Clear();
      // The result is truncated to a whole frame: progress 3 of 10 with FrameNum 20 gives track 6.
      UInt32 track = this.CurrentProgress * this.FrameNum / this.CountMax;
      for (UInt32 i = 0; i < 3; i++) {
        DiscreteDoubleKeyFrame frame = new DiscreteDoubleKeyFrame();
        // The offsets are negative multiples of FrameHeight for track, track+1 and track+2,
        // clamped at FrameNum; with track 19 and FrameNum 20 they are 19, 20 and 20.
        frame.Value = -this.FrameHeight * ((track + i < this.FrameNum) ? (track + i) : this.FrameNum);
        // Key times are i times 5,000,000 ticks, which gives 0, 0.5 and 1 second.
        frame.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(1000000 * i * 5));
        column.KeyFrames.Add(frame);
      }
    }
  }
}
