using System.Windows.Forms;
using Xunit;

namespace lanleDex.Playback.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Runs()
        {
            var form = new Form();
            form.Show();
            Application.DoEvents();
            Assert.True(form.Visible);
            form.Close();
        }
    }
}
