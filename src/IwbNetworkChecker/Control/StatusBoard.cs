/*
 * Animation control that shows one frame of its strip, chosen by Status, by shifting the strip up
 * one frame height per step.
 */
using System;
using System.Windows.Media.Animation;

namespace Garnovo.IwbNetworkChecker.Control
{
    /// <summary>
    /// 進行状態ボード：Status 番目のコマを表示する
    /// </summary>
    public class StatusBoard : ParaParaAnime
    {
        private uint _status;

        public uint Status
        {
            get { return _status; }
            set {
                if (_status == value) {
                    return;
                }
                _status = value;
                this.Start();
            }
        }

        protected override void make_story()
        {
            DoubleAnimationUsingKeyFrames pic = this._storyBoard.Children[0] as DoubleAnimationUsingKeyFrames;
            pic.KeyFrames.Clear();
            // This is a single key frame at time zero; with FrameHeight 40 and Status 3 the offset
            // is -120.
            pic.KeyFrames.Add(new DiscreteDoubleKeyFrame(-(double)this.FrameHeight * this.Status, KeyTime.FromTimeSpan(TimeSpan.Zero)));
        }
    }
}
