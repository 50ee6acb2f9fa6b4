/*
 * Shows a splash window whose progress bar is set through ISplashScreen calls, with a
 * SplashScreenViewModel as data context; closing plays the "board" storyboard resource, and the
 * window closes once that storyboard completes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using WellaNor.Cdk.Tooling.ViewModel;

namespace WellaNor.Cdk.Tooling.View {
    public partial class SplashScreenView : Window, ISplashScreen {
        public SplashScreenView() {
            InitializeComponent();

            // Must run after InitializeComponent, because the storyboard is read from the window's
            // resources.
            board.Completed += OnAnimationCompleted;
            this.DataContext = new SplashScreenViewModel();
        }

        private Storyboard board {
            get { return (Storyboard)Resources["board"]; }
        }

        public void Progress(double value) {
            progressBar.Value = value;
        }

        public void CloseSplashScreen() {
            board.Begin(this);
        }

        public void SetProgressState(bool isIndeterminate) {
            progressBar.IsIndeterminate = isIndeterminate;
        }

        void OnAnimationCompleted(object sender, EventArgs e) {
            // Detaches the handler before closing, so it runs only once for this window.
            board.Completed -= OnAnimationCompleted;
            this.Close();
        }
    }
}
