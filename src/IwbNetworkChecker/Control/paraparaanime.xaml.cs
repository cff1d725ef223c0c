/*
 * A WPF user control that plays a flip-book animation. Start clears and rebuilds the key frames of
 * the first child of the "sbAnime" storyboard resource, then begins it. It adds one discrete step
 * per FrameNum, and each step lowers the animated value by another FrameHeight. The constructor
 * fetches the storyboard once, and Start, Stop and make_story all share it. OnLoaded clips the
 * canvas so only a window the size of the control is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Garnovo.IwbNetworkChecker.Control
{
    /// <summary>
    /// ParaParaAnime.xaml の相互作用ロジック
    /// </summary>
    public partial class ParaParaAnime : UserControl
    {
        private static readonly DependencyProperty FrameWidthProperty = 
            DependencyProperty.Register("FrameWidth", typeof(uint), typeof(ParaParaAnime), 
            new FrameworkPropertyMetadata((uint)0, OnFrameWidthChanged));
        private static readonly DependencyProperty FrameHeightProperty =
            DependencyProperty.Register("FrameHeight", typeof(uint), typeof(ParaParaAnime),
            new FrameworkPropertyMetadata((uint)0, OnFrameHeightChanged));
        private static readonly DependencyProperty FrameCountProperty =
            DependencyProperty.Register("FrameCount", typeof(uint), typeof(ParaParaAnime),
            new FrameworkPropertyMetadata((uint)0, OnFrameCountChanged));

        protected Storyboard _storyBoard;

        private static void OnFrameWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ParaParaAnime para = obj as ParaParaAnime;
            if (para != null) {
                para.FrameWidth = (uint)e.NewValue;
            }
        }

        private static void OnFrameHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ParaParaAnime para = obj as ParaParaAnime;
            if (para != null) {
                para.FrameHeight = (uint)e.NewValue;
            }
        }

        private static void OnFrameCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ParaParaAnime para = obj as ParaParaAnime;
            if (para != null) {
                para.FrameNum = (uint)e.NewValue;
            }
        }

        public uint FrameWidth {
            get { return (uint)GetValue(FrameWidthProperty); }
            set { SetValue(FrameWidthProperty, value); }
        }

        public uint FrameHeight {
            get { return (uint)GetValue(FrameHeightProperty); }
            set { SetValue(FrameHeightProperty, value); }
        }

        /// <summary>
        /// Backed by the dependency property registered under the name FrameCount, not FrameNum.
        /// </summary>
        public uint FrameNum {
            get { return (uint)GetValue(FrameCountProperty); }
            set { SetValue(FrameCountProperty, value); }
        }

        /// <summary>
        /// A plain CLR property that forwards to the _img element, so unlike the frame properties
        /// it can't be a binding target.
        /// </summary>
        public ImageSource Source {
            get { return _img.Source; }
            set { _img.Source = value; }
        }

        public ParaParaAnime() {
            InitializeComponent();

            // If the resource is missing or isn't a Storyboard this is null, and Start and Stop
            // then throw NullReferenceException.
            _storyBoard = this.Resources["sbAnime"] as Storyboard;
        }

        public void Start() {
            // Stopping first resets playback, so the rebuilt frames always start again from frame
            // 0.
            this.Stop();
            this.make_story();
            _storyBoard.Begin();
        }

        public void Stop() {
            _storyBoard.Stop();
        }

        protected virtual void make_story() {
            DoubleAnimationUsingKeyFrames pic = (_storyBoard.Children[0] as DoubleAnimationUsingKeyFrames);
            pic.KeyFrames.Clear();

            // With FrameHeight 40 and FrameNum 3 this yields values 0, -40, -80 at 0, 100 and 200
            // ms, since 10000*i*100 ticks is 100 ms per frame; FrameNum 0 leaves the animation
            // with no key frames.
            for (int i = 0; i < this.FrameNum; ++i) {
                DiscreteDoubleKeyFrame frame = new DiscreteDoubleKeyFrame();
                frame.Value = -this.FrameHeight * i;
                frame.KeyTime = new TimeSpan(10000 * i * 100);
                pic.KeyFrames.Add(frame);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // Uses the declared Width and Height rather than the rendered size, so these must be
            // set explicitly for the clip to be meaningful.
            this._canvas.Clip = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
        }
    }
}
