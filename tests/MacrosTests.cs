/*
 * Tests the macro stroke text. Strokes written by toKeyString and joined come back from
 * interpretCommandString with equal fields in the same order. Blank text gives no strokes, and
 * damaged text throws.
 */
using System;
using System.Linq;
using DS4Windows;
using Xunit;

public class MacrosTests
{
    [Fact]
    public void StrokesRunTogetherComeBackEqualInOrder()
    {
        // The second value holds ':', '}' and '{', and the third is empty, so reading must rely on
        // the stored length rather than on searching for delimiters.
        var strokes = new[]
        {
            new Macros.keyEvent(Macros.ActionType.Keyboard, Macros.FunctionType.Normal, "A", true, false, 0),
            new Macros.keyEvent(Macros.ActionType.Mouse, Macros.FunctionType.Toggle, "Left:}{", false, true, 250),
            new Macros.keyEvent(Macros.ActionType.Controller, Macros.FunctionType.Turbo, "", true, true, 1000),
        };

        var read = Macros.interpretCommandString(string.Concat(strokes.Select(s => s.toKeyString())));

        Assert.Equal(strokes.Select(s => s.toKeyString()), read.Select(s => s.toKeyString()));
        Assert.Equal(strokes.Select(s => s.Value), read.Select(s => s.Value));
        Assert.Equal(strokes.Select(s => s.ActionType), read.Select(s => s.ActionType));
        Assert.Equal(strokes.Select(s => s.FunctionType), read.Select(s => s.FunctionType));
    }

    [Fact]
    public void BlankTextGivesNoStrokesAndMalformedTextThrows()
    {
        Assert.Empty(Macros.interpretCommandString(null));
        Assert.Empty(Macros.interpretCommandString("  "));
        string stroke = new Macros.keyEvent(Macros.ActionType.Keyboard, Macros.FunctionType.Normal, "A", true, true, 0).toKeyString();
        // "A" lacks the opening brace. Dropping the last '}' puts the end index past the text. A
        // trailing "x" starts another token without '{'.
        Assert.ThrowsAny<Exception>(() => Macros.interpretCommandString("A"));
        Assert.ThrowsAny<Exception>(() => Macros.interpretCommandString(stroke.Substring(0, stroke.Length - 1)));
        Assert.ThrowsAny<Exception>(() => Macros.interpretCommandString(stroke + "x"));
    }
}
