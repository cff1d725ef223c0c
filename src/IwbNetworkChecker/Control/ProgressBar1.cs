/*
 * Derives a control from ParaParaAnime and adds no behaviour of its own.
 */
using System.Windows.Media.Animation;

namespace Garnovo.IwbNetworkChecker.Control
{
    public class ProgressBar1 : ParaParaAnime
    {
        static ProgressBar1()
        {
        }

        public ProgressBar1()
        {
        }
    }
}
