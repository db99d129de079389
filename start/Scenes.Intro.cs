// The story intro: two typed texts, then on to character creation.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start {
  public static partial class Scenes {
    /// <summary>
    /// The flow runs through the typers' events: when the first text finishes typing, the legend
    /// scrolls the texts, and when the second finishes, the proceed button is shown. Both Skip and
    /// Proceed lead to the same legend.ToTheIntro.
    /// </summary>
    static void Intro() {
      Basics();
      Sound();
      GameObject canvas = Make.Ui("LegendCanvas", null);
      canvas.AddComponent<CanvasGroup>();
      Legend legend = canvas.AddComponent<Legend>();
      legend.scrollAmount = 200f;
      legend.scrollTime = 1f;
      legend.scrollSteps = 20;
      legend.fadeOutTime = 0.33f;
      legend.introText1 = StoryText("IntroText1", canvas.transform, "legend1").gameObject;
      legend.introText2 = StoryText("IntroText2", canvas.transform, "legend2").gameObject;
      legend.introText1.GetComponent<TextTyper>().onFinishedTyping.AddListener(legend.ScrollIntroTexts);
      legend.skipButton = LabelledButton("Skip", canvas.transform, "intro_skip", legend.ToTheIntro);
      // Once the story is told, the proceed button comes up.
      Button proceed = LabelledButton("Proceed", canvas.transform, "intro_proceed", legend.ToTheIntro);
      proceed.gameObject.SetActive(false);
      // The lambda captures proceed, so the button is revealed only after the second text has
      // fully typed.
      legend.introText2.GetComponent<TextTyper>().onFinishedTyping.AddListener(() => proceed.gameObject.SetActive(true));
    }

    /// A text box that types the story file Story/<story>_<language> of src/Resources.
    static TextTyper StoryText(string name, Transform parent, string story) {
      Text text = Make.Text(name, parent);
      text.font = new Font();
      text.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 200);
      TextTyper typer = text.gameObject.AddComponent<TextTyper>();
      // The story name picks one file per language: "legend1" loads Story/legend1_en,
      // Story/legend1_ja and Story/legend1_ru. Resources.Load returns null for a path that does
      // not exist.
      typer.printedPieceEn = Resources.Load<TextAsset>("Story/" + story + "_en");
      typer.printedPieceJa = Resources.Load<TextAsset>("Story/" + story + "_ja");
      typer.printedPieceRu = Resources.Load<TextAsset>("Story/" + story + "_ru");
      // This assigns a fresh event, so StoryText has to run before any listener is added to
      // onFinishedTyping, as Intro does; assigning it afterwards would drop those listeners.
      typer.onFinishedTyping = new UnityEvent();
      typer.caretColor = Color.white;
      typer.caretBlinkingTime = 0.5f;
      return typer;
    }
  }
}
