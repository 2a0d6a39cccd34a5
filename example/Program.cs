/*
 * Runs one command-line pass over a document image. It loads three models and one template, takes
 * the document's name from the template text, and detects that document in the image. It then
 * prints the detected corners, reads and decodes the MRZ, aligns the document, reads its text
 * fields and writes the face crop to face.png in the working folder. Main returns 0 on success, 1
 * when the engine raises a DocumentException, and 2 on a wrong argument count; it catches no other
 * exception. Models are loaded first because detection fails with an unloaded-model error without
 * them.
 */
using System;
using System.IO;
using System.Linq;

namespace galnerix.Document.Example
{
	/// <summary>
	/// Reads a document end to end: detection and alignment, the MRZ, the fields and the face.
	/// Usage: dotnet run --project example -- IMAGE TEMPLATE
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: dotnet run --project example -- IMAGE TEMPLATE");
				return 2;
			}
			try
			{
				Run(args[0], args[1]);
				return 0;
			}
			catch (DocumentException exception)
			{
				Console.Error.WriteLine($"Error {exception.ErrorCode}: {exception.Message}");
				return 1;
			}
		}

		private static void Run(string imagePath, string templatePath)
		{
			// Real use starts with DocumentLicense.CheckLicense, which the engine stand-in always
			// refuses (no key exists), so this example starts behind that check.
			string models = Path.Combine(AppContext.BaseDirectory, "models");
			// Each model is looked up as models/<enum name>.model beside the executable, such as
			// models/MrzReader2A.model, because the enum value formats as its name.
			foreach (DocumentModel model in new[] { DocumentModel.DocumentDetector2A, DocumentModel.MrzReader2A, DocumentModel.OcrLatin2A })
				DocumentLibrary.LoadModel(Path.Combine(models, model + ".model"), model, ProcessingUnit.Cpu);
			// The template is loaded by path and then read again as plain text. Text after '#' is
			// dropped and each line trimmed, so "name= Card # x" gives "Card". First throws
			// InvalidOperationException when no line starts with name=, and Main does not catch
			// that.
			DocumentLibrary.LoadDocumentTemplate(templatePath);
			// The document's name is the template's name= line.
			string documentName = File.ReadLines(templatePath)
				.Select(line => line.Split('#')[0].Trim())
				.First(line => line.StartsWith("name="))
				.Substring("name=".Length).Trim();

			// The usings dispose in reverse order, so the bounds and the detection are released
			// before the detector and the image. An empty Rectangle is passed as the search zone,
			// which the tests use to cover the whole image.
			using (DocumentImage image = DocumentImage.FromFile(imagePath, PixelFormat.Undefined))
			using (DocumentDetector detector = new DocumentDetector())
			using (DetectedDocument detected = detector.DetectDocumentByName(image, documentName, new Rectangle()))
			using (PointList bounds = detected.Bounds)
			{
				Console.WriteLine($"Document {documentName}: confidence {detected.Confidence}");
				foreach (Point corner in bounds)
					Console.WriteLine($"  corner ({corner.X}, {corner.Y})");

				using (MrzReader mrzReader = new MrzReader())
				using (MrzReadingResult mrz = mrzReader.ReadMrz(image))
				{
					Console.WriteLine($"MRZ ({mrz.MrzType}):");
					Console.WriteLine(mrz.Mrz);
					// When no MRZ is found its type is None and decoding is skipped, but the raw
					// text is still printed.
					if (mrz.MrzType != MrzType.None)
					{
						Console.WriteLine($"  check digits hold: {MrzHelper.Check(mrz.Mrz, mrz.MrzType)}");
						using (StringDict fields = MrzHelper.Decode(mrz.Mrz, mrz.MrzType))
						using (StringList keys = fields.Keys)
							foreach (string key in keys)
								Console.WriteLine($"  {key}: {fields[key]}");
					}
				}

				// The fields and the face are read from the aligned, upright crop, not from the
				// original image.
				using (DocumentImage aligned = detector.AlignDocument(image, detected))
				using (DocumentReader reader = new DocumentReader())
				{
					Console.WriteLine($"Fields of the aligned document ({aligned.Width}x{aligned.Height}):");
					// Each field is disposed right after it is printed, inside the list's own
					// using.
					using (TextFieldList fields = reader.ReadDocument(aligned, documentName))
						foreach (TextField field in fields)
							using (field)
								Console.WriteLine($"  {field.Name}: {field.Value}");
					using (DocumentImage face = reader.ExtractFace(aligned, documentName))
					{
						string facePath = Path.Combine(Directory.GetCurrentDirectory(), "face.png");
						// For PNG this number acts as a compression level: in the tests 0 gives a
						// larger buffer than 9, with the same pixels.
						face.ToFile(facePath, 0);
						Console.WriteLine($"Face: {face.Width}x{face.Height}, saved to {facePath}");
					}
				}
			}
		}
	}
}
