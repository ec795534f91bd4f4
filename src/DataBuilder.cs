using System;
using System.Collections.Generic;
using ProtoBuf.Meta;

public sealed class DataBuilder : global::ProtoBuf.Meta.TypeModel
{
    private static void Write(Data.Level level, global::ProtoBuf.ProtoWriter writer)
    {
        global::System.Type type;
        object o = level;
        type = o.GetType();

        // Only the exact type is handled; a subclass would lose its own fields, so it is rejected.
        if (type != typeof (Data.Level))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.Level), type);

        // Zero is the default and is not written; a reader leaves the field at its default, so 0
        // round-trips without taking space.
        int num = level.seed;
        
        if (num != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(num, writer);
        }

        int num1 = level.width;
        
        if (num1 != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(num1, writer);
        }

        int num2 = level.beginIndex;
        
        if (num2 != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(num2, writer);
        }

        int num3 = level.endIndex;
        
        if (num3 != 0)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(num3, writer);
        }

        string mazeStr = level.mazeStr;
        
        // A null string writes nothing and comes back as null, while an empty string is written
        // and read back as empty.
        if (mazeStr != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
          global::ProtoBuf.ProtoWriter.WriteString(mazeStr, writer);
        }

        string key = level.key;

        if (key != null)
        {
          // Field 100 is also used for PlayData.key.
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, writer);
          global::ProtoBuf.ProtoWriter.WriteString(key, writer);
        }
    }

    private static Data.Level Read(Data.Level level, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        
        // Loops until ReadFieldHeader returns 0 at the end of this message or sub-item.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            if (fieldNumber == 1)
            {
                // The instance is created lazily on the first field and registered with NoteObject
                // so the reader can track it; the same check repeats in every branch.
                if (level == null)
                  global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                int num = reader.ReadInt32();
                
                if (level != null)
                  level.seed = num;
            }
            else if (fieldNumber == 2)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                int num1 = reader.ReadInt32();
                
                if (level != null)
                   level.width = num1;
            }
            else if (fieldNumber == 3)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);
                
                int num2 = reader.ReadInt32();
                
                if (level != null)
                   level.beginIndex = num2;
            }
            else if (fieldNumber == 4)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                int num3 = reader.ReadInt32();
                
                if (level != null)
                   level.endIndex = num3;
            }
            else if (fieldNumber == 5)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);
                
                string str = reader.ReadString();
                
                // A null string leaves the current value in place.
                if (str != null)
                  level.mazeStr = str;
            }
            else if (fieldNumber == 100)
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                string str1 = reader.ReadString();
                
                if (str1 != null)
                  level.key = str1;
            }
            else
            {
                if (level == null)
                    global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

                reader.SkipField();
            }

        // An empty message still yields a new Level, so Read never returns null.
        if (level == null)
            global::ProtoBuf.ProtoReader.NoteObject(level = new Data.Level(), reader);

        return level;
    }

    private static void Write(Data.Package data, global::ProtoBuf.ProtoWriter writer)
    {
        global::System.Type type;
        object obj = (object) data;
        type = obj.GetType();

        if (type != typeof (Data.Package))
        {
          global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.Package), type);
        }

        // Null elements are skipped, so the array read back is shorter and all indexes after a
        // null shift down.
        Data.Level[] mazes = data.mazes;
        
        if (mazes != null)
        {
          Data.Level[] levelArray = mazes;
          
          for (int i = 0; i < levelArray.Length; ++i)
          {
            Data.Level level = levelArray[i];

            if (level != null)
            {
              // Each level is written as its own length-delimited field 1, repeated once per
              // element, not as one packed block.
              global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
              
              // StartSubItem and EndSubItem must wrap the nested write so the length prefix covers
              // exactly this level.
              global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem((object) level, writer);
              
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

                // The header for field 1 is already consumed; the loop keeps reading while the
                // next header is also field 1, so consecutive entries form one run.
                field = reader.FieldNumber;
                
                do
                {
                     List<Data.Level> items = values;
                     
                     global::ProtoBuf.SubItemToken sub = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                     // Each level is read into a fresh object, not into an existing array element.
                     Data.Level item = DataBuilder.Read((Data.Level) null, reader);
                     
                     global::ProtoBuf.ProtoReader.EndSubItem(sub, reader);
                     items.Add(item);

                } while (reader.TryReadFieldHeader(field));

                // Decoded levels are appended after any existing mazes rather than replacing them,
                // so merging into a populated Package grows the array. Example: 3 existing plus 2
                // read gives a 5-element array, existing ones first.
                Data.Level[] levelArray1 = mazes;
                int index;

                if (mazes == null)
                    index = 0;
                else
                    index = levelArray1.Length;
                
                int num1 = index;
                Data.Level[] levelArray2 = new Data.Level[index + values.Count];
                
                if (num1 != 0)
                   mazes.CopyTo((Array) levelArray2, 0);
                
                values.CopyTo(levelArray2, num1);

                Data.Level[] levelArray3 = levelArray2;

                if (levelArray3 != null)
                   data.mazes = levelArray3;
            }
            else if (field == 2)
            {
                if (data == null)
                    global::ProtoBuf.ProtoReader.NoteObject(data = new Data.Package(), reader);
                
                int num1 = reader.ReadInt32();
                
                if (data != null)
                  data.index = num1;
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

    private static void Write(Data.PlayData pd, global::ProtoBuf.ProtoWriter pw)
    {
        global::System.Type type;
        object obj = (object) pd;
        type = obj.GetType();

        if (type != typeof (Data.PlayData))
          global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.PlayData), type);

        string key = pd.key;
        
        if (key != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, pw);
          global::ProtoBuf.ProtoWriter.WriteString(key, pw);
        }
    }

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

    private static void Write(Data.Root r, global::ProtoBuf.ProtoWriter pw)
    {
        global::System.Type type;
        object obj = (object) r;
        type = obj.GetType();

        if (type != typeof (Data.Root))
           global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Data.Root), type);

        // A null PlayData writes nothing; on read, root.data keeps whatever value it already had.
        Data.PlayData data = r.data;

        if (data != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, pw);
          global::ProtoBuf.SubItemToken dataToken = global::ProtoBuf.ProtoWriter.StartSubItem((object) data, pw);
          DataBuilder.Write(data, pw);
          global::ProtoBuf.ProtoWriter.EndSubItem(dataToken, pw);
        }

        Data.Package[] classic = r.classic;

        if (classic != null)
        {
          Data.Package[] packageArray = classic;
          
          for (int index = 0; index < packageArray.Length; ++index)
          {
            Data.Package p = packageArray[index];

            // As with mazes, null packages are dropped and later ones move up.
            if (p != null)
            {
              global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, pw);
              global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem((object) p, pw);
              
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

                Data.PlayData data = root.data;
                global::ProtoBuf.SubItemToken sub = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                // The existing PlayData is passed in so its values are merged into rather than
                // replaced; a null one is created by Read.
                Data.PlayData playData = DataBuilder.Read(data, reader);

                global::ProtoBuf.ProtoReader.EndSubItem(sub, reader);
                Data.PlayData level = playData;

                if (level != null)
                  root.data = level;
            }
            else if (field == 2)
            {
                if (root == null)
                    global::ProtoBuf.ProtoReader.NoteObject(root = new Data.Root(), reader);

                Data.Package[] classic = root.classic;
                
                List<Data.Package> list = new List<Data.Package>();

                // Consecutive field-2 entries are gathered in one pass; a later non-adjacent field
                // 2 starts a new pass and appends again.
                field = reader.FieldNumber;
                
                do
                {
                  List<Data.Package> items = list;
                  global::ProtoBuf.SubItemToken sub = global::ProtoBuf.ProtoReader.StartSubItem(reader);

                  Data.Package item = DataBuilder.Read((Data.Package) null, reader);
                  global::ProtoBuf.ProtoReader.EndSubItem(sub, reader);
                  
                  items.Add(item);

                } while (reader.TryReadFieldHeader(field));

                // Same append rule as Package.mazes: packages read here go after any already in
                // root.classic.
                Data.Package[] packageArray1 = classic;
                
                int index;
                
                if (classic == null)
                   index = 0;
                else
                   index = packageArray1.Length;
                
                int num = index;
                Data.Package[] packageArray2 = new Data.Package[index + list.Count];
                
                if (num != 0)
                  classic.CopyTo((Array) packageArray2, 0);
                
                list.CopyTo(packageArray2, num);

                Data.Package[] packageArray3 = packageArray2;

                if (packageArray3 != null)
                  root.classic = packageArray3;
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
    /// Returns -1 for a type not in knownTypes, which Serialize and Deserialize treat as no match.
    /// </summary>
    protected override int GetKeyImpl(global::System.Type type) => 
      ((IList<global::System.Type>) DataBuilder.knownTypes).IndexOf(type);

    protected override void Serialize(
      int key,
      object value,
      global::ProtoBuf.ProtoWriter writer)
    {
        // Keys match positions in knownTypes; an unknown key writes nothing.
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
        switch (key)
        {
          case 0:
            return (object) DataBuilder.Read((Data.Level) value, source);
            
          case 1:
            return (object) DataBuilder.Read((Data.Package) value, source);
            
          case 2:
            return (object) DataBuilder.Read((Data.PlayData) value, source);
            
          case 3:
            return (object) DataBuilder.Read((Data.Root) value, source);
            
          // An unknown key returns null and consumes no input.
          default:
            return (object) null;
        }
    }

    /// <summary>
    /// Index in this array is the key passed to Serialize and Deserialize, so reordering it changes
    /// which Write or Read a key selects; append new types at the end.
    /// </summary>
    private static readonly Type[] knownTypes = new Type[4]
    {
        typeof (Data.Level),
        typeof (Data.Package),
        typeof (Data.PlayData),
        typeof (Data.Root)
    };
}
