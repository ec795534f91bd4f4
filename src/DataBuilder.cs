/*
 * Serializes and deserializes four data types in the protobuf-net wire format, using hand-written
 * code for each type. GetKeyImpl turns a type into its position in knownTypes, and the Serialize
 * and Deserialize overrides use that integer key to pick a matching private Write or Read. Root
 * nests one PlayData and repeated Packages, and Package nests repeated Levels, so each nested
 * value is wrapped in StartSubItem and EndSubItem around a recursive call. Each Read merges into
 * an instance that is passed in, or creates one when it first needs it, so the field numbers in
 * each Write must match those in its Read.
 */
using System;
using System.Collections.Generic;
using ProtoBuf.Meta;

/// <summary>
/// Subclasses TypeModel so protobuf-net calls the Serialize and Deserialize overrides with keys
/// from GetKeyImpl.
/// </summary>
public sealed class DataBuilder : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes a Level's fields as protobuf fields 1 to 5 and 100. A field equal to its default, 0
    /// or null, is left out entirely, so on reading it is absent and the target keeps whatever
    /// value it already holds.
    /// </summary>
    private static void Write(Data.Level level, global::ProtoBuf.ProtoWriter writer)
    {
        global::System.Type type = level.GetType();

        // Only the exact Level type is accepted, because this method writes Level's own fields and
        // nothing else. A derived instance makes protobuf-net throw.
        if (type != typeof (Data.Level))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.Level), type);

        int seed = level.seed;
        
        // Example: a seed of 0 writes nothing, while a seed of 7 writes a varint header for field
        // 1 followed by 7.
        if (seed != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(seed, writer);
        }

        int width = level.width;
        
        if (width != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(width, writer);
        }

        int beginIndex = level.beginIndex;
        
        if (beginIndex != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(beginIndex, writer);
        }

        int endIndex = level.endIndex;
        
        if (endIndex != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(endIndex, writer);
        }

        // Strings use the length-delimited wire type. A null string is left out, but an empty
        // string is still written.
        string mazeStr = level.mazeStr;
        
        if (mazeStr != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
          global::ProtoBuf.ProtoWriter.WriteString(mazeStr, writer);
        }

        string key = level.key;

        if (key != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, writer);
          global::ProtoBuf.ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads fields until ReadFieldHeader returns 0 at the end of the current message or sub-item.
    /// Each branch creates and registers the Level with NoteObject before reading, and the check
    /// after the loop covers a message with no fields, so the result is non-null.
    /// </summary>
    private static Data.Level Read(Data.Level level, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        
        // Fields may arrive in any order, and a field number that repeats simply overwrites the
        // earlier value.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            if (fieldNumber == 1)
            {
                if (level == null)
                  global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                int seed = reader.ReadInt32();
                
                if (level != null)
                  level.seed = seed;
            }
            else if (fieldNumber == 2)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                int width = reader.ReadInt32();
                
                if (level != null)
                   level.width = width;
            }
            else if (fieldNumber == 3)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);
                
                int beginIndex = reader.ReadInt32();
                
                if (level != null)
                   level.beginIndex = beginIndex;
            }
            else if (fieldNumber == 4)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                int endIndex = reader.ReadInt32();
                
                if (level != null)
                   level.endIndex = endIndex;
            }
            else if (fieldNumber == 5)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);
                
                string mazeStr = reader.ReadString();
                
                // The string is assigned only when non-null; otherwise the target keeps its
                // previous value.
                if (mazeStr != null)
                  level.mazeStr = mazeStr;
            }
            else if (fieldNumber == 100)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                string key = reader.ReadString();
                
                if (key != null)
                  level.key = key;
            }
            else
            {
                // SkipField consumes an unrecognised field's payload according to its wire type,
                // so input with extra field numbers still reads without error.
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                reader.SkipField();
            }

        if (level == null)
            global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

        return level;
    }

    /// <summary>
    /// Each non-null Level in mazes becomes its own field 1 entry, a length-delimited sub-message.
    /// Null entries are skipped, so on a round trip the array [a, null, b] reads back as [a, b].
    /// </summary>
    private static void Write(Data.Package data, global::ProtoBuf.ProtoWriter writer)
    {
        global::System.Type type = data.GetType();

        if (type != typeof (Data.Package))
        {
          global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.Package), type);
        }

        Data.Level[] mazes = data.mazes;
        
        if (mazes != null)
        {
          for (int i = 0; i < mazes.Length; ++i)
          {
            Data.Level level = mazes[i];

            if (level != null)
            {
              global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
              
              // StartSubItem opens the length-delimited frame and EndSubItem closes it. The token
              // must come back to EndSubItem after the nested Write, before the next field header
              // is written.
              global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(level, writer);
              
              DataBuilder.Write(level, writer);
              
              global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
          }
        }

        int index = data.index;
        
        if (index != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(index, writer);
        }
    }

    /// <summary>
    /// Reads a Package, appending every Level entry to mazes and taking index from field 2.
    /// </summary>
    private static Data.Package Read(Data.Package data, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        
        while ((field = reader.ReadFieldHeader()) > 0)
            if (field == 1)
            {
                if (data == null)
                    global::ProtoBuf.ProtoReader.NoteObject(data = new Data.Package(), reader);

                Data.Level[] mazes = data.mazes;
                List<Data.Level> values = new List<Data.Level>();

                // FieldNumber is the number of the header just read, here 1. TryReadFieldHeader
                // below therefore consumes the next header only when it is also field 1, and a run
                // of adjacent Levels is gathered in one pass.
                field = reader.FieldNumber;
                
                do
                {
                     global::ProtoBuf.SubItemToken sub = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                     // Each Level is read into a new instance by passing null, unlike Root's
                     // PlayData, which is merged.
                     Data.Level item = DataBuilder.Read((Data.Level) null, reader);
                     
                     global::ProtoBuf.ProtoReader.EndSubItem(sub, reader);
                     values.Add(item);

                } while (reader.TryReadFieldHeader(field));

                int length;

                if (mazes == null)
                    length = 0;
                else
                    length = mazes.Length;
                
                // New Levels are appended after any existing ones rather than replacing them.
                // Example: mazes holds 2 and 3 arrive, so levelArray has 5 slots, with the old
                // ones at 0 and 1 and the new ones at 2 to 4. A later field 1 run that isn't
                // adjacent appends again.
                Data.Level[] levelArray = new Data.Level[length + values.Count];
                
                if (length != 0)
                   mazes.CopyTo(levelArray, 0);
                
                values.CopyTo(levelArray, length);

                if (levelArray != null)
                   data.mazes = levelArray;
            }
            else if (field == 2)
            {
                if (data == null)
                    global::ProtoBuf.ProtoReader.NoteObject(data = new Data.Package(), reader);
                
                int index = reader.ReadInt32();
                
                if (data != null)
                  data.index = index;
            }
            else
            {
                if (data == null)
                   global::ProtoBuf.ProtoReader.NoteObject(data = new Data.Package(), reader);
                
                reader.SkipField();
            }

        if (data == null)
            global::ProtoBuf.ProtoReader.NoteObject(data = new Data.Package(), reader);

        return data;
    }

    /// <summary>
    /// PlayData carries only key, written as field 100 when non-null.
    /// </summary>
    private static void Write(Data.PlayData pd, global::ProtoBuf.ProtoWriter pw)
    {
        global::System.Type type = pd.GetType();

        if (type != typeof (Data.PlayData))
          global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.PlayData), type);

        string key = pd.key;
        
        if (key != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, pw);
          global::ProtoBuf.ProtoWriter.WriteString(key, pw);
        }
    }

    /// <summary>
    /// Reads PlayData's key from field 100 and skips every other field. It merges into pd when one
    /// is passed.
    /// </summary>
    private static Data.PlayData Read(Data.PlayData pd, global::ProtoBuf.ProtoReader pr)
    {
        int field;
        
        while ((field = pr.ReadFieldHeader()) > 0)
            if (field == 100)
            {
                if (pd == null)
                    global::ProtoBuf.ProtoReader.NoteObject(pd = new Data.PlayData(), pr);

                string str = pr.ReadString();
                
                if (str != null)
                  pd.key = str;
            }
            else
            {
                if (pd == null)
                    global::ProtoBuf.ProtoReader.NoteObject(pd = new Data.PlayData(), pr);

                pr.SkipField();
            }

        if (pd == null)
            global::ProtoBuf.ProtoReader.NoteObject(pd = new Data.PlayData(), pr);

        return pd;
    }

    /// <summary>
    /// Writes the PlayData as a single field 1 sub-message and each non-null Package as a repeated
    /// field 2 sub-message. Null Packages are dropped the same way null Levels are.
    /// </summary>
    private static void Write(Data.Root r, global::ProtoBuf.ProtoWriter pw)
    {
        global::System.Type type = r.GetType();

        if (type != typeof (Data.Root))
           global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.Root), type);

        Data.PlayData data = r.data;

        if (data != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, pw);
          global::ProtoBuf.SubItemToken dataToken = global::ProtoBuf.ProtoWriter.StartSubItem(data, pw);
          DataBuilder.Write(data, pw);
          global::ProtoBuf.ProtoWriter.EndSubItem(dataToken, pw);
        }

        Data.Package[] classic = r.classic;

        if (classic != null)
        {
          for (int index = 0; index < classic.Length; ++index)
          {
            Data.Package p = classic[index];

            if (p != null)
            {
              global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, pw);
              global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(p, pw);
              
              DataBuilder.Write(p, pw);
              
              global::ProtoBuf.ProtoWriter.EndSubItem(token, pw);
            }
          }
        }
    }

    private static Data.Root Read(Data.Root root, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        
        while ((field = reader.ReadFieldHeader()) > 0)
            if (field == 1)
            {
                if (root == null)
                    global::ProtoBuf.ProtoReader.NoteObject(root = new Data.Root(), reader);

                // The current data is passed to Read, so a second field 1 merges into the same
                // PlayData instead of replacing it.
                Data.PlayData data = root.data;
                global::ProtoBuf.SubItemToken sub = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                Data.PlayData playData = DataBuilder.Read(data, reader);

                global::ProtoBuf.ProtoReader.EndSubItem(sub, reader);

                if (playData != null)
                  root.data = playData;
            }
            else if (field == 2)
            {
                if (root == null)
                    global::ProtoBuf.ProtoReader.NoteObject(root = new Data.Root(), reader);

                // Packages follow the same gather-and-append scheme as Levels in Package's Read,
                // with each Package read into a new instance.
                Data.Package[] classic = root.classic;
                
                List<Data.Package> list = new List<Data.Package>();

                field = reader.FieldNumber;
                
                do
                {
                  global::ProtoBuf.SubItemToken sub = global::ProtoBuf.ProtoReader.StartSubItem(reader);

                  Data.Package item = DataBuilder.Read((Data.Package) null, reader);
                  global::ProtoBuf.ProtoReader.EndSubItem(sub, reader);
                  
                  list.Add(item);

                } while (reader.TryReadFieldHeader(field));

                int length;
                
                if (classic == null)
                   length = 0;
                else
                   length = classic.Length;
                
                // Example: classic holds 1 Package and 2 arrive, giving 3 slots, with the new
                // Packages at 1 and 2.
                Data.Package[] packageArray = new Data.Package[length + list.Count];
                
                if (length != 0)
                  classic.CopyTo(packageArray, 0);
                
                list.CopyTo(packageArray, length);

                if (packageArray != null)
                  root.classic = packageArray;
            }
            else
            {
                if (root == null)
                    global::ProtoBuf.ProtoReader.NoteObject(root = new Data.Root(), reader);
                
                reader.SkipField();
            }

        if (root == null)
            global::ProtoBuf.ProtoReader.NoteObject(root = new Data.Root(), reader);

        return root;
    }

    /// <summary>
    /// Returns the type's index in knownTypes, so Package gives 1. A type not in the list gives -1,
    /// which matches no case in the switches below.
    /// </summary>
    protected override int GetKeyImpl(global::System.Type type) => 
      ((IList<global::System.Type>) DataBuilder.knownTypes).IndexOf(type);

    protected override void Serialize(
      int key,
      object value,
      global::ProtoBuf.ProtoWriter writer)
    {
        // Keys follow the order of knownTypes. Any other key writes nothing.
        switch (key)
        {
          case 0:
            DataBuilder.Write((Data.Level) value, writer);
            return;
          
          case 1:
            DataBuilder.Write((Data.Package) value, writer);
            return;

          case 2:
            DataBuilder.Write((Data.PlayData) value, writer);
            return;

          case 3:
            DataBuilder.Write((Data.Root) value, writer);
            return;

          default:
            return;
        }
    }

    protected override object Deserialize(
      int key,
      object value,
      global::ProtoBuf.ProtoReader source)
    {
        // An unknown key returns null rather than throwing.
        switch (key)
        {
          case 0:
            return DataBuilder.Read((Data.Level) value, source);
            
          case 1:
            return DataBuilder.Read((Data.Package) value, source);
            
          case 2:
            return DataBuilder.Read((Data.PlayData) value, source);
            
          case 3:
            return DataBuilder.Read((Data.Root) value, source);
            
          default:
            return null;
        }
    }

    /// <summary>
    /// The order here sets the keys used by both switches. If the order changes without updating
    /// them, values go to the wrong Write or Read and the casts fail.
    /// </summary>
    private static readonly Type[] knownTypes = new Type[4]
    {
        typeof (Data.Level),
        typeof (Data.Package),
        typeof (Data.PlayData),
        typeof (Data.Root)
    };
}
