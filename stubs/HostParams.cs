// Stand-in for the host's Common.Params and LangStrResource libraries: the language-switch event
// and the current language's texts, which the host fills.
using System;
using System.Collections.Generic;

namespace Common.Params
{
    public static class ConstValue
    {
        public static event Action SwitchLanguage;

        public static void OnSwitchLanguage()
        {
            SwitchLanguage?.Invoke();
        }
    }
}

namespace LangStrResource
{
    public static class ModeBase
    {
        public static Dictionary<string, string> LangStrs { get; } = new Dictionary<string, string>();

        public static string GetLangStrEx(string defaultText, string key)
        {
            return LangStrs.TryGetValue(key, out var text) ? text : defaultText;
        }
    }
}
