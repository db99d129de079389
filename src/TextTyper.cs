/*
 * Types XML-defined text into the Text component on the same GameObject one character at a time,
 * with a caret image that follows the last typed glyph and blinks. StartTyping does all the setup:
 * it builds the caret, deserializes the piece list for the current language, and pre-wraps every
 * piece by inserting newlines measured against the font and the box width. ProcessText then walks
 * the pieces in order, starting a Type or Erase coroutine for each and waiting on the shared
 * partProcessingFinished flag and then the piece's rest time. One StringBuilder is reused: it is
 * empty after wrapping, then holds the text currently on screen, which Type appends to and Erase
 * trims.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

public class TextTyper : MonoBehaviour
{
    /// <summary>
    /// Root element TypedText; its tpc attribute is the default seconds per character, used by any
    /// piece whose own tpc is zero or negative, and pieces are read from Piece elements inside a
    /// Pieces element.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("TypedText")]
    public class TypedText
    {
        [System.Xml.Serialization.XmlAttribute("tpc")]
        public float timePerCharacter;

        [System.Xml.Serialization.XmlArray("Pieces")]
        [System.Xml.Serialization.XmlArrayItem("Piece")]
        public List<Piece> pieces = new List<Piece>();

        public TypedText() { }
    };

    /// <summary>
    /// One Piece element: its inner text is what gets typed, type selects typing or erasing, rest
    /// is the pause in seconds after the piece finishes, and tpc overrides the default
    /// per-character delay.
    /// </summary>
    public class Piece
    {
        [System.Xml.Serialization.XmlAttribute("tpc")]
        public float timePerCharacter;
        [System.Xml.Serialization.XmlAttribute("rest")]
        public float rest;
        [System.Xml.Serialization.XmlAttribute("type")]
        public string pieceType;
        [System.Xml.Serialization.XmlAttribute("id")]
        public string pieceId;
        [System.Xml.Serialization.XmlText]
        public string text;

        /// <summary>
        /// XmlSerializer only assigns attributes present in the XML, so these defaults are what an
        /// omitted attribute leaves: no type means a typing piece, and a tpc of 0 falls back to the
        /// root value.
        /// </summary>
        public Piece()
        {
            timePerCharacter = 0;
            rest = 0;
            pieceType = string.Empty;
            pieceId = string.Empty;
            text = string.Empty;
        }
    };
    // Printed pieces in English.
    public TextAsset printedPieceEn;
    public TextAsset printedPieceEnNx;
    public TextAsset printedPieceEnStandalone;
    // Printed pieces in Japanese.
    public TextAsset printedPieceJa;
    public TextAsset printedPieceJaNx;
    public TextAsset printedPieceJaStandalone;
    // Printed pieces in Russian.
    public TextAsset printedPieceRu;
    public TextAsset printedPieceRuNx;
    public TextAsset printedPieceRuStandalone;
    // Event to trigger when the text typer finishes.
    public UnityEvent onFinishedTyping;
    // Text caret color.
    public Color caretColor;
    // Caret blinking interval.
    public float caretBlinkingTime;

    // Text component being typed into.
    private Text text;
    // Caret rect transform.
    private RectTransform caretRectTrans;
    // Caret image.
    private Image caretImage;
    // Typed text
    private TypedText typedText;
    // True if the current part to process has finished.
    private bool partProcessingFinished;
    // Time per character for each part.
    private float timePerCharacter;
    // Glyph width of the current font.
    private float glyphWidth;
    // Space width of the current font.
    private float spaceWidth;
    // Space height of the current font.
    private float spaceHeight;
    // Width of the text box.
    private float textWidth;
    // Coroutine for caret blinking.
    private IEnumerator blinkingCoroutine;
    // String builder to avoid GC pressure.
    private StringBuilder stringBuilder;

    public void StartTyping()
    {
        text = GetComponent<Text>();
        // The caret is a separate generated GameObject, and DontSave keeps it out of saved scenes.
        GameObject caretObject = new GameObject(transform.name + " Input Caret");
        caretObject.hideFlags = HideFlags.DontSave;
        caretObject.transform.SetAsFirstSibling();
        caretObject.layer = gameObject.layer;
        caretRectTrans = caretObject.AddComponent<RectTransform>();
        // Top-left anchors and pivot make anchoredPosition an offset from the text box's top-left
        // corner, which is why SetCaretPosition places the caret with a negative y.
        caretRectTrans.anchorMin = new Vector2( 0, 1 );
        caretRectTrans.anchorMax = new Vector2( 0, 1 );
        caretRectTrans.anchoredPosition = new Vector2( 0, 0 );
        caretRectTrans.pivot = new Vector2( 0, 1 );
        // Passing false keeps the anchored values set above relative to the new parent.
        caretObject.transform.SetParent( text.transform, false );
        caretImage = caretObject.AddComponent<Image>();
        caretImage.color = caretColor;
        // ignoreLayout stops a layout group on the text from repositioning the caret.
        caretObject.AddComponent<LayoutElement>().ignoreLayout = true;
        TextAsset printedPiece = printedPieceEn;
        // Japanese is wrapped per character; other languages are wrapped per space-separated word.
        bool characterBasedSplit = false;
        if ( Persistence.language == LocalizationManager.JAPANESE )
        {
            printedPiece = printedPieceJa;
            characterBasedSplit = true;
        }
        else if ( Persistence.language == LocalizationManager.RUSSIAN )
        {
            printedPiece = printedPieceRu;
        }
        XmlSerializer serializer = new XmlSerializer(typeof(TypedText));
        using (StringReader reader = new StringReader(printedPiece.text))
        {
            typedText = serializer.Deserialize(reader) as TypedText;
        }
        textWidth = text.GetComponent<RectTransform>().rect.size.x;
        // current is the running x extent of the line being filled, carried from piece to piece;
        // previous is its value when the current piece started.
        float current = 0;
        float previous = 0;
        CharacterInfo info;
        // The space glyph sizes the caret: its advance becomes the caret width, twice that becomes
        // the caret height and the line height in SetCaretPosition, and its glyph width becomes
        // the caret's x offset. If the lookup fails, these stay unchanged (zero on first use).
        if ( GetCharacterInfo( ' ', out info, text.fontSize, text.fontStyle ) )
        {
            spaceWidth = info.advance;
            spaceHeight = spaceWidth * 2;
            glyphWidth = info.glyphWidth;
        }
        caretRectTrans.sizeDelta = new Vector2( spaceWidth, spaceHeight );
        stringBuilder = new StringBuilder();
        // Process text.
        foreach ( Piece piece in typedText.pieces )
        {
            // Split processed text into words.
            string[] words;
            if ( characterBasedSplit )
            {
                // Literal backslash-n sequences from the XML become real newlines before
                // splitting, so each newline is its own one-character word here.
                piece.text = piece.text.Replace( "\\n", "\n" );
                words = new string[piece.text.Length];
                for ( int i = 0; i < piece.text.Length; ++i )
                {
                    words[i] = piece.text[i].ToString();
                }
            }
            else
            {
                // Splitting on spaces drops them; they are restored below as a leading space on
                // every word after the first.
                words = piece.text.Split( new char[] { ' ' } );
            }
            // An erase piece removes the previous piece's text, so the line extent is rolled back
            // to where that piece started.
            if ( piece.pieceType.Equals( "erase" ) ) { current = previous; }
            previous = current;
            for ( int i = 0; i < words.Length; ++i )
            {
                string processedWord = words[i];
                processedWord = processedWord.Replace( "\\n", "\n" );
                if ( !characterBasedSplit && i > 0 ) { processedWord = " " + processedWord; }
                // Work out width of a word.
                float wordWidth = 0;
                foreach ( char c in processedWord )
                {
                    if ( GetCharacterInfo( c, out info, text.fontSize, text.fontStyle ) ) { wordWidth += info.advance; }
                    // A newline inside the word resets the line extent to zero.
                    if ( c == '\n' ) { current = 0; }
                }
                // If current width + word width is greater than max width, start a new line.
                if ( current + wordWidth >= textWidth )
                {
                    // Example: textWidth 300, current 280 and the word " cat" 40 wide give 320,
                    // which is at least 300, so the leading space becomes a newline and current
                    // restarts at 40 minus the space width.
                    current = 0;
                    if ( i > 0 && !characterBasedSplit )
                    {
                        processedWord = "\n" + processedWord.Substring(1, processedWord.Length - 1);
                        wordWidth -= spaceWidth;
                    }
                    else { processedWord = "\n" + processedWord; }
                }
                current += wordWidth;
                stringBuilder.Append( processedWord );
            }
            // The wrapped text replaces the piece's text, so Type prints the inserted newlines and
            // Erase later removes exactly as many characters as Type added.
            piece.text = stringBuilder.ToString();
            // Clearing leaves the builder empty for Type, which uses it to hold the on-screen
            // text.
            stringBuilder.Length = 0;
        }
        // The blink coroutine is held in a field so SetCaretPosition can stop and restart it.
        blinkingCoroutine = Blink( caretBlinkingTime );
        StartCoroutine( blinkingCoroutine );
        StartCoroutine( ProcessText( typedText ) );
    }

    // Make the caret blink.
    private IEnumerator Blink( float time )
    {
        // Runs one hide-then-show cycle and ends; SetCaretPosition restarts it after each typed or
        // erased character.
        yield return new WaitForSeconds( time );
        caretImage.gameObject.SetActive( false );
        yield return new WaitForSeconds( time );
        caretImage.gameObject.SetActive( true );
    }

    // Consume the typed text structure and handle typing each piece.
    private IEnumerator ProcessText( TypedText typedText )
    {
        int pieceIndex = 0;
        int pieceCount = typedText.pieces.Count;
        // Going piece by piece.
        while ( pieceIndex < pieceCount )
        {
            Piece piece = typedText.pieces[pieceIndex];
            // Stored in a field because Type and Erase read it for their per-character delay.
            timePerCharacter = piece.timePerCharacter;
            if ( timePerCharacter <= 0 ) { timePerCharacter = typedText.timePerCharacter; }
            string pieceType = piece.pieceType;
            partProcessingFinished = false;
            // An empty type starts typing this piece, and erase removes the previous piece's
            // wrapped text; either coroutine sets partProcessingFinished, which the wait below
            // polls each frame before the rest delay.
            if ( pieceType.Equals( string.Empty ) ) { StartCoroutine( Type( piece ) ); }
            else if ( pieceType.Equals( "erase" ) ) { StartCoroutine( Erase( typedText.pieces[pieceIndex - 1] ) ); }
            yield return new WaitUntil( () => { return partProcessingFinished; } );
            yield return new WaitForSeconds( piece.rest );
            ++pieceIndex;
        }
        // Once every piece and its rest have elapsed, listeners are notified and the caret's blink
        // cycle is stopped.
        onFinishedTyping.Invoke();
        StopCoroutine( blinkingCoroutine );
    }

    // Type a piece of text.
    private IEnumerator Type( Piece piece )
    {
        int charIndex = 0;
        int charCount = piece.text.Length;
        while ( charIndex < charCount )
        {
            // The builder already holds all text typed by earlier pieces, so each character is
            // appended after it and the whole string is reassigned to the Text.
            stringBuilder.Append( piece.text[charIndex] );
            text.text = stringBuilder.ToString();
            SetCaretPosition();
            yield return new WaitForSeconds( timePerCharacter );
            ++charIndex;
        }
        partProcessingFinished = true;
    }

    // Erase a piece of text.
    private IEnumerator Erase( Piece piece )
    {
        // Removes one character per step from the end. Example: a builder of length 20 and a
        // 5-character piece give indices 19 down to 15, leaving 15 characters.
        int charIndex = stringBuilder.Length - 1;
        int charStop = stringBuilder.Length - piece.text.Length;
        while ( charIndex >= charStop )
        {
            stringBuilder.Remove( charIndex, 1 );
            text.text = stringBuilder.ToString();
            SetCaretPosition();
            yield return new WaitForSeconds( timePerCharacter );
            --charIndex;
        }
        partProcessingFinished = true;
    }

    // Set caret position.
    private void SetCaretPosition()
    {
        // Rescans the whole displayed text on each call: a newline counts a line and resets x, and
        // other glyphs add their advance, so x ends as the width of the last line.
        float xPointer = 0.0f;
        int lineCount = 0;
        CharacterInfo info;
        for ( int i = 0; i < text.text.Length; ++i )
        {
            if ( text.text[i] == '\n' )
            {
                ++lineCount;
                xPointer = 0;
                continue;
            }
            if ( GetCharacterInfo( text.text[i], out info, text.fontSize, text.fontStyle ) ) { xPointer += info.advance; }
        }
        float yPointer = 0.0f;
        if ( lineCount > 0 )
        {
            // Example: two newlines, spaceHeight 20 and lineSpacing 1 give y = 2 × 21 + 1 = 43,
            // applied as -43 because the caret is anchored at the top.
            yPointer = lineCount * (spaceHeight + text.lineSpacing) + 1;
        }
        // The space's glyph width is added as a small x offset after the last glyph.
        caretRectTrans.anchoredPosition = new Vector2( xPointer + glyphWidth, -yPointer );
        // Every reposition makes the caret visible and restarts the blink cycle, so the caret
        // stays solid while characters keep arriving.
        caretImage.gameObject.SetActive( true );
        StopCoroutine( blinkingCoroutine );
        blinkingCoroutine = Blink( caretBlinkingTime );
        StartCoroutine( blinkingCoroutine );
    }

    // Returns the info for the glyph for the given character and size from the current TextGenerationSettings.
    // If it doesn't exist then the glyph is requested and added to the texture and the info retrieved.
    private bool GetCharacterInfo( char ch, out CharacterInfo info, int size, FontStyle style )
    {
        if ( !text.font.GetCharacterInfo( ch, out info, size, style ) )
        {
            text.font.RequestCharactersInTexture( ch.ToString(), size, style );
            // A false result leaves info unusable, so callers skip adding its advance.
            if ( !text.font.GetCharacterInfo( ch, out info, size, style ) ) { return false; }
        }
        return true;
    }
}
