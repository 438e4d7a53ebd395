// A plain stand-in for TextMeshPro: the one member that the scripts in src/ call.
namespace TMPro
{
    public class TextMeshProUGUI
    {
        public string text = "";
    }
}
