/*
 * Tests the managed wrappers around engine-held collections: string, point, text-field and
 * hologram-result lists, the string dictionary and the document-info dictionary. Each test fills a
 * collection and reads it back through foreach, the indexer and IListSource. It then clones the
 * collection and changes the original to show the clone is unaffected. Later tests check three
 * things: indexing outside a list or missing a key raises DocumentException with the engine's code
 * and text; long and empty strings come back whole; and DocumentException behaves with and without
 * engine codes, even in a freshly loaded copy of the assembly.
 */
using System.Collections;
using System.ComponentModel;
using galnerix.Document;
using Xunit;

// The engine keeps models and templates for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace galnerix.Document.Tests;

public class CollectionTests
{
    /// <summary>
    /// This goes through the non-generic IEnumerable, so items arrive boxed from the enumerator's
    /// Current; Point values, for example, come back as objects.
    /// </summary>
    static List<object> Enumerate(IEnumerable items) => items.Cast<object>().ToList();

    [Fact]
    public void StringListFillsReadsEnumeratesAndClones()
    {
        using var list = new StringList();
        list.Add("alpha");
        // An empty string is a valid item, and the indexer replaces it right after.
        list.Add("");
        list.Add("é");
        list[1] = "beta";
        Assert.Equal(new object[] { "alpha", "beta", "é" }, Enumerate(list));
        Assert.Equal(new[] { "alpha", "beta", "é" }, ((IListSource)list).GetList().Cast<string>());
        // The clone is taken before the original changes, so it keeps all three items.
        using var copy = (StringList)list.Clone();
        list.RemoveAt(0);
        // Resize pads with empty strings. After "alpha" is removed two items remain, and two empty
        // ones are added to reach four.
        list.Resize(4);
        Assert.Equal(new object[] { "beta", "é", "", "" }, Enumerate(list));
        Assert.Equal(3, copy.Count);
        Assert.Equal("alpha", copy[0]);
        list.Clear();
        Assert.Empty(Enumerate(list));
    }

    [Fact]
    public void PointListFillsReadsEnumeratesAndClones()
    {
        using var list = new PointList();
        list.Add(new Point(1, 2));
        list.Add(new Point(3, 4));
        list[0] = new Point(5, 6);
        Assert.Equal(new object[] { new Point(5, 6), new Point(3, 4) }, Enumerate(list));
        Assert.Equal(2, ((IListSource)list).GetList().Count);
        using var copy = (PointList)list.Clone();
        // Shrinking to one point leaves the clone's two points in place.
        list.Resize(1);
        Assert.Equal(1, list.Count);
        Assert.Equal(new Point(3, 4), copy[1]);
    }

    [Fact]
    public void TextFieldListHoldsCopiesOfItsFields()
    {
        using var list = new TextFieldList();
        using var field = new TextField();
        // The same field is added twice and counts as two entries. Resize(3) then pads with a
        // default field whose Name is empty.
        list.Add(field);
        list.Add(field);
        list.Resize(3);
        Assert.Equal(3, Enumerate(list).Count);
        Assert.Equal("", list[2].Name);
        Assert.Equal(3, ((IListSource)list).GetList().Count);
        using var copy = (TextFieldList)list.Clone();
        list.RemoveAt(0);
        Assert.Equal(2, list.Count);
        Assert.Equal(3, copy.Count);
    }

    [Fact]
    public void HologramResultListHoldsCopiesOfItsResults()
    {
        using var list = new HologramAuthenticationResultList();
        using var result = new HologramAuthenticationResult();
        list.Add(result);
        // Assigning index 0 replaces the item in place. Resize(2) then adds a default result whose
        // VariationScore is 0.
        list[0] = result;
        list.Resize(2);
        Assert.Equal(2, Enumerate(list).Count);
        Assert.Equal(0f, list[1].VariationScore);
        Assert.Equal(2, ((IListSource)list).GetList().Count);
        using var copy = (HologramAuthenticationResultList)list.Clone();
        list.Clear();
        Assert.Equal(0, list.Count);
        Assert.Equal(2, copy.Count);
    }

    [Fact]
    public void StringDictKeepsKeysInOrderAndYieldsValues()
    {
        using var dict = new StringDict();
        dict.Add("b", "two");
        dict.Add("a", "one");
        dict["c"] = "three";
        // Assigning an existing key changes its value but keeps its first position, so the order
        // stays b, a, c.
        dict["b"] = "deux";
        using (var keys = dict.Keys)
            Assert.Equal(new object[] { "b", "a", "c" }, Enumerate(keys));
        // Enumerating the dictionary yields values, not keys or pairs, in key insertion order.
        Assert.Equal(new object[] { "deux", "one", "three" }, Enumerate(dict));
        Assert.Equal(new[] { "deux", "one", "three" }, ((IListSource)dict).GetList().Cast<string>());
        using var copy = (StringDict)dict.Clone();
        dict.Remove("a");
        Assert.False(dict.ContainsKey("a"));
        Assert.True(copy.ContainsKey("a"));
        Assert.Equal(2, dict.Count);
    }

    [Fact]
    public void DocumentInfoDictionaryHoldsEmptyInfos()
    {
        using var dict = new DocumentInfoDictionary();
        using var info = new DocumentInfo();
        dict.Add("passport", info);
        // As with StringDict, the indexer adds a key that is missing.
        dict["card"] = info;
        Assert.Equal(2, Enumerate(dict).Count);
        Assert.Equal(2, ((IListSource)dict).GetList().Count);
        using var read = dict["card"];
        // A default DocumentInfo reads as empty strings, Unknown category and format, no MRZ and
        // zero pages.
        Assert.Equal(("", "", DocumentCategory.Unknown, DocumentFormat.Unknown, MrzType.None, 0),
            (read.Name, read.Country, read.Category, read.Format, read.MrzType, read.PageNumber));
        using var copy = (DocumentInfoDictionary)dict.Clone();
        dict.Clear();
        Assert.True(copy.ContainsKey("passport"));
        Assert.False(dict.ContainsKey("passport"));
    }

    [Fact]
    public void DetectedDocumentBoundsAreSetAndReadBack()
    {
        using var document = new DetectedDocument();
        using var bounds = new PointList();
        bounds.Add(new Point(10, 20));
        bounds.Add(new Point(90, 22));
        // Setting Bounds copies the points, so clearing the source list afterwards still leaves
        // both points in the document.
        document.Bounds = bounds;
        bounds.Clear();
        using var read = document.Bounds;
        Assert.Equal(new object[] { new Point(10, 20), new Point(90, 22) }, Enumerate(read));
        Assert.Equal(0, document.Confidence);
    }

    [Fact]
    public void IndexOutsideListAndMissingKeyRaiseTheEngineError()
    {
        using var list = new StringList();
        list.Add("only");
        // Index 1 of a one-item list lies outside it and gives InvalidParameter with the engine's
        // text.
        var outside = Assert.Throws<DocumentException>(() => list.Get(1));
        Assert.Equal((int)DocumentError.InvalidParameter, outside.ErrorCode);
        Assert.Equal("Invalid parameter.", outside.Message);
        Assert.Throws<DocumentException>(() => list.RemoveAt(-1));

        using var dict = new StringDict();
        dict.Add("key", "value");
        var missing = Assert.Throws<DocumentException>(() => dict["other"]);
        // Dictionary errors carry ImageError codes, not DocumentError ones.
        Assert.Equal((int)ImageError.KeyNotFound, missing.ErrorCode);
        Assert.Equal("Key not found.", missing.Message);
        var twice = Assert.Throws<DocumentException>(() => dict.Add("key", "again"));
        Assert.Equal((int)ImageError.KeyAlreadyExists, twice.ErrorCode);
    }

    [Fact]
    public void StringsComeThroughTheSizeProtocol()
    {
        using var list = new StringList();
        // A 301-character string containing one non-ASCII character and an empty string must both
        // read back unchanged.
        var longText = new string('x', 300) + "ü";
        list.Add(longText);
        list.Add("");
        Assert.Equal(longText, list[0]);
        Assert.Equal("", list[1]);
        using var info = new DocumentInfo();
        Assert.Equal("", info.Description);
    }

    [Fact]
    public void VersionStringAgreesWithVersionNumbers()
    {
        var version = DocumentLibrary.GetVersionEx();
        // The string form is Major.Minor.Build, with no revision part.
        Assert.Equal($"{version.Major}.{version.Minor}.{version.Build}", DocumentLibrary.GetVersion());
    }

    [Fact]
    public void ExceptionKeepsItsOwnMessageWithoutNativeCode()
    {
        var exception = new DocumentException("no engine code");
        // An exception built from a message alone has ErrorCode 0.
        Assert.Equal(0, exception.ErrorCode);
        Assert.Equal("no engine code", exception.Message);
        Assert.Equal("wrapped", new DocumentException("wrapped", new InvalidOperationException()).Message);
        // An exception built from an engine code alone takes the engine's text for that code as
        // its message.
        Assert.Equal("Unloaded model.", new DocumentException((int)DocumentError.UnloadedModel).Message);
    }

    [Fact]
    public void ExceptionFindsTheEngineBeforeAnyOtherClassIsUsed()
    {
        // A fresh copy of the library, in which no other class has run yet.
        var context = new System.Runtime.Loader.AssemblyLoadContext("fresh", true);
        // The same assembly file is loaded into a collectible context. The type is found by its
        // full name and built through reflection with an engine code, and Unload releases the
        // context afterwards.
        var library = context.LoadFromAssemblyPath(typeof(DocumentException).Assembly.Location);
        var exception = (Exception)Activator.CreateInstance(library.GetType(typeof(DocumentException).FullName), (int)DocumentError.UnloadedModel);
        Assert.Equal("Unloaded model.", exception.Message);
        context.Unload();
    }
}
