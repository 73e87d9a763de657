/*
 * Low-level helpers for two JSON readers (Json.Reader and Json.OurReader) and the container,
 * allocator and string plumbing under them, all working on raw pointers and fixed byte offsets.
 * The scanning methods share the reader's input pointers: the one at offset 76 is read and
 * advanced as the cursor, and the one at offset 72 marks the end. ReadComment, ReadNumber and
 * ReadString move that cursor, and the error helpers turn positions into line and column numbers.
 * Allocate, DestroyRange and the allocator-traits overloads size, release and destroy storage for
 * strings, tree nodes and proxies. Most of the other helpers pass pointers through unchanged or
 * cast one allocator type to another.
 */
using System.Runtime.InteropServices;
using std;

internal partial class Module1
{
  /// <summary>
  /// This and the other one-line AllocatorTraitsDestroy overloads cast the allocator to a related
  /// allocator type and defer to the matching overload, so each pointer type reaches a single
  /// AllocatorDestroy.
  /// </summary>
  internal static unsafe void AllocatorTraitsDestroy(hm* allocator, sbyte** _Ptr) => AllocatorTraitsDestroy((hj*) allocator, _Ptr);

  internal static unsafe sbyte* Forward(sbyte* _Val) => _Val;

  /// <summary>
  /// The copy is delegated to the jh/jg overload, which does nothing and returns its target, so the
  /// allocator is handed back unchanged.
  /// </summary>
  internal static unsafe ja* AllocatorCopyConstruct(ja* allocator, iw* _Right)
  {
    AllocatorCopyConstruct((jh*) allocator, (jg*) _Right);
    return allocator;
  }

  internal static unsafe void AllocatorTraitsDestroy(iw* allocator, Json.Value*** _Ptr) => AllocatorTraitsDestroy((jg*) allocator, _Ptr);

  internal static unsafe jf* AllocatorCopyConstruct(jf* allocator, jb* _Right)
  {
    AllocatorCopyConstruct((jj*) allocator, (ji*) _Right);
    return allocator;
  }

  internal static unsafe void AllocatorTraitsDestroy(jb* allocator, Json.Reader.ErrorInfo** _Ptr) => AllocatorTraitsDestroy((ji*) allocator, _Ptr);

  /// <summary>
  /// Empty body: a proxy needs no destructor call here.
  /// </summary>
  internal static unsafe void AllocatorDestroy(jn* allocator, _Container_proxy* _Ptr)
  {
  }

  internal static unsafe void AllocatorTraitsDestroy(iw* allocator, Json.Value** _Ptr) => AllocatorTraitsDestroy((jg*) allocator, _Ptr);

  internal static unsafe void AllocatorTraitsDestroy(jo* allocator, _Container_proxy* _Ptr) => AllocatorTraitsDestroy((jn*) allocator, _Ptr);

  internal static unsafe void AllocatorTraitsDestroy(jb* allocator, Json.Reader.ErrorInfo* _Ptr) => AllocatorTraitsDestroy((ji*) allocator, _Ptr);

  internal static unsafe void DestroyRange(basic_string* _First, basic_string* _Last, ib* _Al)
  {
    // The tag value carries no data; it only selects the tag-taking DestroyRange overload that
    // walks the range.
    _Nonscalar_ptr_iterator_tag Nonscalar_ptr_iterator_tag = PointerCategory(_First, _Last);
    DestroyRange(_First, _Last, _Al, Nonscalar_ptr_iterator_tag);
  }

  internal static unsafe _Tree_node** Move(_Tree_node** _Val)
  {
    return _Val;
  }

  internal static unsafe void AllocatorTraitsDestroy(jl* allocator, _Tree_node** _Ptr) => AllocatorTraitsDestroy((jw*) allocator, _Ptr);

  /// <summary>
  /// Casting to uint and shifting right by 31 leaves only the sign bit, so this is true exactly
  /// when StringCompare is negative. For example, -1 becomes 0xFFFFFFFF, which shifts to 1 and
  /// gives true, while 0 or any positive result gives false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool StringLess(basic_string* _Left, basic_string* _Right) => (uint) StringCompare(_Left, _Right) >> 31 > 0U;

  /// <summary>
  /// A zero count returns null without calling new. The cap is 0xFFFFFFFF / 8 rounded down, so
  /// _Count * 8 cannot wrap around a 32-bit uint. Anything larger, or a null result from new, goes
  /// to ThrowBadAlloc.
  /// </summary>
  internal static unsafe _Container_proxy* Allocate(uint _Count, _Container_proxy* unused)
  {
    void* obj = null;
    if (_Count != 0)
    {
      if (_Count > 536870911L)
        ThrowBadAlloc();
      else if ((obj = @new(_Count * 8U)) == null)
        ThrowBadAlloc();
    }
    return (_Container_proxy*) obj;
  }

  internal static unsafe basic_string* Allocate(uint _Count, basic_string* unused)
  {
    void* obj = null;
    if (_Count != 0)
    {
      // 153391689 is 0xFFFFFFFF / 28 rounded down, which keeps _Count * 28 within uint for the
      // 28-byte string elements.
      if (_Count > 153391689L)
        ThrowBadAlloc();
      else if ((obj = @new(_Count * 28U)) == null)
        ThrowBadAlloc();
    }
    return (basic_string*) obj;
  }

  /// <summary>
  /// One byte per element, so the byte count passed to new equals _Count.
  /// </summary>
  internal static unsafe sbyte* Allocate(uint _Count, sbyte* unused)
  {
    void* obj = null;
    if (_Count != 0)
    {
      if (_Count > 4294967295L)
        ThrowBadAlloc();
      else if ((obj = @new(_Count)) == null)
        ThrowBadAlloc();
    }
    return (sbyte*) obj;
  }

  internal static unsafe void AllocatorTraitsConstruct(jl* allocator, _Tree_node** _Ptr, _Tree_node** value) => AllocatorTraitsConstruct((jw*) allocator, _Ptr, Forward(value));

  internal static unsafe _Tree_node* Allocate(uint _Count, _Tree_node* unused)
  {
    void* obj = null;
    if (_Count != 0)
    {
      // 97612893 is 0xFFFFFFFF / 44 rounded down for 44-byte nodes. It is the same value
      // AllocatorMaxSize reports.
      if (_Count > 97612893L)
        ThrowBadAlloc();
      else if ((obj = @new(_Count * 44U)) == null)
        ThrowBadAlloc();
    }
    return (_Tree_node*) obj;
  }

  internal static unsafe basic_string* StringAssignOperator(basic_string* str, sbyte* _Ptr) => StringAssign(str, _Ptr);

  /// <summary>
  /// The request is ignored when the word at offset 20 already exceeds _Newcap, or when the word at
  /// offset 24 already equals it. Otherwise the offset-20 value is saved before StringGrow and
  /// passed to StringEos afterward, so the grown string keeps its earlier length and terminator
  /// position.
  /// </summary>
  internal static unsafe void StringReserve(basic_string* str, uint _Newcap)
  {
    if (*(uint*) ((byte*) str + 20) > _Newcap || *(int*) ((byte*) str + 24) == (int) _Newcap)
      return;
    uint size = *(uint*) ((byte*) str + 20);
    if (!StringGrow(str, _Newcap, true))
      return;
    StringEos(str, size);
  }

  internal static unsafe void TreeNilConstruct(hf* tree, _Nil nil)
  {
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool LessInvoke(dc* comparer, basic_string* _Left, basic_string* _Right)
  {
    return StringLess(_Left, _Right);
  }

  /// <summary>
  /// Moves the tree iterator to the previous node in order. From the nil head it goes to the head's
  /// right link. A node with a non-nil left child goes to the maximum of that left subtree.
  /// Otherwise it climbs while it is the left child of its parent, then steps to that parent unless
  /// it has reached nil.
  /// </summary>
  internal static unsafe fr* TreeIteratorDecrement(fr* iterator)
  {
    _Tree_node** current = (_Tree_node**) ((byte*) iterator + 8);
    if (*TreeIsNil(*current) != 0)
    {
      *current = *TreeRight(*current);
    }
    else if (*TreeIsNil(*TreeLeft(*current)) == 0)
    {
      *current = TreeMax(*TreeLeft(*current));
    }
    else
    {
      _Tree_node* node;
      // The loop stops at the first ancestor whose right subtree holds the current node, or at the
      // nil head. That ancestor is the in-order predecessor.
      while (true)
      {
        node = *TreeParent(*current);
        if (*TreeIsNil(node) != 0 || *current != *TreeLeft(node))
          break;
        *current = node;
      }
      if (*TreeIsNil(*current) == 0)
        *current = node;
    }
    return iterator;
  }

  internal static unsafe basic_string* Move(basic_string* _Arg) => _Arg;

  internal static unsafe void AllocatorTraitsConstruct(hz* _Al, basic_string* _Ptr, basic_string* value) => AllocatorConstruct(_Al, _Ptr, ForwardConst(value));

  internal static unsafe basic_string* Forward(basic_string* _Arg) => _Arg;

  internal static unsafe sbyte** Forward(sbyte** _Arg) => _Arg;

  internal static unsafe void AllocatorTraitsConstruct(hj* _Al, sbyte** _Ptr, sbyte** value)
  {
    AllocatorConstruct(_Al, _Ptr, Forward(value));
  }

  internal static unsafe void AllocatorTraitsDestroy(hj* _Al, sbyte** _Ptr) => AllocatorDestroy(_Al, _Ptr);

  /// <summary>
  /// The copy leaves the target untouched, so these allocators carry no state to copy.
  /// </summary>
  internal static unsafe jh* AllocatorCopyConstruct(jh* allocator, jg* other) => allocator;

  internal static unsafe void AllocatorTraitsDestroy(jg* _Al, Json.Value*** _Ptr) => AllocatorDestroy(_Al, _Ptr);

  internal static unsafe jj* AllocatorCopyConstruct(jj* allocator, ji* other) => allocator;

  internal static unsafe void AllocatorTraitsDestroy(ji* _Al, Json.Reader.ErrorInfo** _Ptr) => AllocatorDestroy(_Al, _Ptr);

  internal static unsafe _Container_proxy* Forward(_Container_proxy* _Arg) => _Arg;

  internal static unsafe void AllocatorTraitsDestroy(jg* _Al, Json.Value** _Ptr) => AllocatorDestroy(_Al, _Ptr);

  internal static unsafe void AllocatorTraitsDestroy(jn* _Al, _Container_proxy* _Ptr) => AllocatorDestroy(_Al, _Ptr);

  internal static unsafe void AllocatorTraitsDestroy(ji* _Al, Json.Reader.ErrorInfo* _Ptr) => AllocatorDestroy(_Al, _Ptr);

  /// <summary>
  /// Always returns the default tag, whatever the pointers are. The value only drives overload
  /// selection.
  /// </summary>
  internal static unsafe _Nonscalar_ptr_iterator_tag PointerCategory(basic_string* first, basic_string* second)
  {
    return default(_Nonscalar_ptr_iterator_tag);
  }

  internal static unsafe void DestroyRange(basic_string* _First, basic_string* _Last, ib* _Al, _Nonscalar_ptr_iterator_tag tag)
  {
    while (_First != _Last)
    {
      AllocatorTraitsDestroy(_Al, _First);
      // The stride of 28 bytes matches the element size used by Allocate for basic_string.
      _First = (basic_string*) ((byte*) _First + 28);
    }
  }

  internal static unsafe void AllocatorTraitsDestroy(jw* _Al, _Tree_node** _Ptr) => AllocatorDestroy(_Al, _Ptr);

  internal static unsafe _Tree_node** Forward(_Tree_node** _Arg) => _Arg;

  internal static unsafe void AllocatorTraitsConstruct(jw* _Al, _Tree_node** _Ptr, _Tree_node** value) => AllocatorConstruct(_Al, _Ptr, Forward(value));

  internal static unsafe uint AllocatorTraitsMaxSize(jl* allocator)
  {
    return AllocatorTraitsMaxSize((jw*) allocator);
  }

  internal static unsafe uint AllocatorTraitsMaxSize(jw* _Al) => AllocatorMaxSize(_Al);

  /// <summary>
  /// Matches the 44-byte node cap checked in Allocate for _Tree_node.
  /// </summary>
  internal static unsafe uint AllocatorMaxSize(jw* allocator) => 97612893U;

  internal static unsafe void AllocatorDestroy(hj* allocator, sbyte** _Ptr)
  {
  }

  internal static unsafe void AllocatorDestroy(jg* allocator, Json.Value*** _Ptr)
  {
  }

  internal static unsafe void AllocatorDestroy(ji* allocator, Json.Reader.ErrorInfo** _Ptr)
  {
  }

  internal static unsafe _Tree_node* TreeBuyNode(hf* tree, _Nil nil, basic_string* _Val) => TreeBuyNode((hi*) tree, Forward(_Val));

  internal static unsafe fp* Forward(fp* _Arg) => _Arg;

  internal static unsafe bool* Forward(bool* _Arg) => _Arg;

  internal static unsafe fp* Move(fp* _Arg) => _Arg;

  internal static unsafe void AllocatorDestroy(jg* allocator, Json.Value** _Ptr)
  {
  }

  /// <summary>
  /// Flags 0 runs the ErrorInfo destructor but does not free the memory, because releasing storage
  /// is left to the allocator's deallocate path.
  /// </summary>
  internal static unsafe void AllocatorDestroy(ji* allocator, Json.Reader.ErrorInfo* _Ptr)
  {
    DeletingDestroy(_Ptr, 0U);
  }

  internal static unsafe void AllocatorTraitsDestroy(ib* allocator, basic_string* _Ptr)
  {
    AllocatorTraitsDestroy((hz*) allocator, _Ptr);
  }

  internal static unsafe basic_string* Unchecked(basic_string* _Src) => _Src;

  /// <summary>
  /// Computes the iterator and value-type tags first, then forwards to the overload that does the
  /// move construction into _Dest.
  /// </summary>
  internal static unsafe basic_string* UninitializedMove(basic_string* _First, basic_string* _Last, basic_string* _Dest, ib* _Al)
  {
    _Nonscalar_ptr_iterator_tag tag = PointerCategory(_First, _Dest);
    return UninitializedMove(_First, _Last, _Dest, _Al, ValueTypeTag(_First), tag);
  }

  internal static unsafe basic_string** ConstructPointer(basic_string** _Dest, basic_string* _Src)
  {
    *_Dest = _Src;
    return _Dest;
  }

  internal static unsafe void AllocatorDestroy(jw* allocator, _Tree_node** _Ptr)
  {
  }

  /// <summary>
  /// Bit 0 of flags decides whether the storage is freed after destruction. With 0, only
  /// ErrorInfoDestroy runs. With 1, the memory is also passed to delete. The pointer is returned in
  /// both cases.
  /// </summary>
  internal static unsafe void* DeletingDestroy(Json.Reader.ErrorInfo* errorInfo, uint flags)
  {
    ErrorInfoDestroy(errorInfo);
    if ((flags & 1) != 0)
      delete((void*) errorInfo);
    return (void*) errorInfo;
  }

  internal static unsafe void* DeletingDestroy(basic_string* str, uint flags)
  {
    StringDestroy(str);
    if ((flags & 1) != 0)
      delete((void*) str);
    return (void*) str;
  }

  /// <summary>
  /// Only the string member at offset 12 owns resources, so it is the only part torn down.
  /// </summary>
  internal static unsafe void ErrorInfoDestroy(Json.Reader.ErrorInfo* errorInfo)
  {
    StringDestroy((basic_string*) ((byte*) errorInfo + 12));
  }

  internal static unsafe void AllocatorTraitsDestroy(hz* _Al, basic_string* _Ptr)
  {
    AllocatorDestroy(_Al, _Ptr);
  }

  internal static unsafe basic_string* ValueTypeTag(basic_string* iterator) => (basic_string*) null;

  internal static unsafe void AllocatorTraitsConstruct(jl* allocator, basic_string* _Ptr, basic_string* value) => AllocatorTraitsConstruct((jw*) allocator, _Ptr, Forward(value));

  /// <summary>
  /// Like the ErrorInfo case, flags 0 destroys the string's contents but leaves its slot in the
  /// caller's buffer allocated.
  /// </summary>
  internal static unsafe void AllocatorDestroy(hz* allocator, basic_string* _Ptr)
  {
    DeletingDestroy(_Ptr, 0U);
  }

  internal static unsafe void AllocatorTraitsConstruct(jw* _Al, basic_string* _Ptr, basic_string* value) => AllocatorConstruct(_Al, _Ptr, Forward(value));

  internal static unsafe sbyte* strstr(sbyte* _Str, sbyte* _SubStr)
  {
    return CrtStrstr(_Str, _SubStr);
  }

  internal static unsafe char* wmemcpy(char* _S1, char* _S2, uint _N)
  {
    // _N counts 2-byte chars, so the byte count is _N * 2. For example, 5 chars copy 10 bytes.
    return (char*) memcpy((void*) _S1, (void*) _S2, _N * 2U);
  }

  internal static unsafe char* wmemmove(char* _S1, char* _S2, uint _N)
  {
    return (char*) memmove((void*) _S1, (void*) _S2, _N * 2U);
  }

  internal static unsafe char* CharTraitsCopy(char* _First1, char* _First2, uint _Count)
  {
    // A zero count returns the destination at once and skips the memory call. CharTraitsMove below
    // does the same.
    return _Count == 0U ? _First1 : wmemcpy(_First1, _First2, _Count);
  }

  internal static unsafe char* CharTraitsMove(char* _First1, char* _First2, uint _Count)
  {
    return _Count == 0U ? _First1 : wmemmove(_First1, _First2, _Count);
  }

  internal static unsafe void CharTraitsAssign(char* _Left, char* _Right) => *_Left = *_Right;

  /// <summary>
  /// Fills _Count bytes starting at _First with _Ch and returns _First.
  /// </summary>
  internal static unsafe sbyte* CharTraitsAssign(sbyte* _First, uint _Count, sbyte _Ch)
  {
    return (sbyte*) memset((void*) _First, _Ch, _Count);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CharTraitsEq(sbyte* _Left, sbyte* _Right) => *_Left == *_Right;

  internal static unsafe sbyte ToCharType(int* _Meta)
  {
    return (sbyte) *_Meta;
  }

  /// <summary>
  /// Going through byte maps negative chars to 128..255. A 0xFF byte therefore becomes 255 and
  /// cannot be mistaken for Eof's -1.
  /// </summary>
  internal static unsafe int ToIntType(sbyte* _Ch)
  {
    return (byte) *_Ch;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool EqIntType(int* _Left, int* _Right) => *_Left == *_Right;

  internal static unsafe int NotEof(int* _Meta)
  {
    // Returns the value unchanged when it is not Eof. For Eof (-1) it returns 0, since Eof() is
    // never 0: -1 gives 0, and 65 gives 65.
    return *_Meta != Eof() ? *_Meta : Eof() == 0 ? 1 : 0;
  }

  internal static int Eof() => -1;

  internal static unsafe void IteratorAdopt(_Iterator_base0* iterator, void* parent)
  {
  }

  /// <summary>
  /// Sets one format flag inside a mask with IosSetf, which clears the other bits of that mask
  /// before the flag is applied.
  /// </summary>
  internal static unsafe ios_base* Hex(ios_base* _Iosbase)
  {
    IosSetf(_Iosbase, 2048, 3584);
    return _Iosbase;
  }

  internal static unsafe ios_base* Uppercase(ios_base* _Iosbase)
  {
    IosSetf(_Iosbase, 4);
    return _Iosbase;
  }

  internal static unsafe void SentryDestroy(ey.sentry* sentry) => SentryBaseDestroy((ey._Sentry_base*) sentry);

  internal static unsafe fd* TrivialConstruct(fd* value) => value;

  /// <summary>
  /// Stores the pointer itself in the first field without copying the characters. The caller must
  /// keep the text alive for as long as StaticStringCStr may return it.
  /// </summary>
  internal static unsafe Json.StaticString* StaticStringConstruct(Json.StaticString* staticString, sbyte* czstring)
  {
    *(sbyte**) staticString = czstring;
    return staticString;
  }

  internal static unsafe sbyte* StaticStringCStr(Json.StaticString* staticString)
  {
    return *(sbyte**) staticString;
  }

  internal static unsafe void PathArgumentDestroy(Json.PathArgument* argument) => StringDestroy((basic_string*) argument);

  internal static unsafe void ValueIteratorDestroy(Json.ValueConstIterator* iterator) => ValueIteratorDestroy((Json.ValueIteratorBase*) iterator);

  internal static unsafe void ValueIteratorDestroy(Json.ValueIterator* iterator) => ValueIteratorDestroy((Json.ValueIteratorBase*) iterator);

  /// <summary>
  /// True only for bytes 1..31. Zero is excluded, and bytes of 128 and above read as negative sbyte
  /// values, so they are excluded too.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsControlCharacter(sbyte ch) => ch <= 31 && ch > 0;

  /// <summary>
  /// Rewrites each ',' (44) in [begin, end) as '.' (46) in place, so formatted numbers use a dot
  /// whatever the locale.
  /// </summary>
  internal static unsafe void FixNumericLocale(sbyte* begin, sbyte* end)
  {
    while (begin < end)
    {
      if (*begin == 44)
        *begin = 46;
      ++begin;
    }
  }

  /// <summary>
  /// The reverse of FixNumericLocale, applied before parsing. Each '.' becomes the locale's decimal
  /// point. Nothing changes when that point is already '.' or GetDecimalPoint returns 0.
  /// </summary>
  internal static unsafe void FixNumericLocaleInput(sbyte* begin, sbyte* end)
  {
    sbyte decimalPoint = GetDecimalPoint();
    switch (decimalPoint)
    {
      case 0:
      case 46:
        break;
      default:
        while (begin < end)
        {
          if (*begin == 46)
            *begin = decimalPoint;
          ++begin;
        }
        break;
    }
  }

  /// <summary>
  /// Byte 0 is set to 1 and bytes 1..3 are cleared. FeaturesAll returns exactly this configuration.
  /// </summary>
  internal static unsafe Json.Features* FeaturesConstruct(Json.Features* features)
  {
    *(sbyte*) features = 1;
    *((sbyte*) features + 1) = 0;
    *((sbyte*) features + 2) = 0;
    *((sbyte*) features + 3) = 0;
    return features;
  }

  internal static unsafe Json.Features* FeaturesAll(Json.Features* features)
  {
    FeaturesConstruct(features);
    return features;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ContainsNewLine(sbyte* begin, sbyte* end)
  {
    // Checks the half-open range [begin, end) for '\n' or '\r'. An empty range returns false.
    while (begin < end)
    {
      if (*begin == 10 || *begin == 13)
        return true;
      ++begin;
    }
    return false;
  }

  internal static unsafe void SkipCommentTokens(Json.Reader* reader, Json.Reader.Token* token)
  {
    // When the flag byte at offset 116 is set, tokens are read until one is not a comment.
    // Otherwise the first token is returned as it is, comments included.
    if (*(byte*) ((byte*) reader + 116) != 0)
    {
      do
      {
        ReadToken(reader, token);
      }
      while (*(Json.Reader.TokenType*) token == Json.Reader.TokenType.tokenComment);
    }
    else
      ReadToken(reader, token);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ReadComment(Json.Reader* reader)
  {
    bool successful = false;
    // The leading '/' has already been consumed, so the comment starts one byte before the cursor.
    // GetNextChar then reads '*' for a C-style comment or '/' for a line comment; any other
    // character fails.
    sbyte* commentBegin = *(sbyte**) ((byte*) reader + 76) - 1;
    sbyte c = GetNextChar(reader);
    if (c == 42)
      successful = ReadCStyleComment(reader);
    else if (c == 47)
      successful = ReadCppStyleComment(reader);
    if (!successful)
      return false;
    // Comments are recorded only when the byte at offset 120 is set. A comment is placed after on
    // the same line only when the pointer at offset 80 is set, there is no newline between it and
    // the comment, and the comment is not a multi-line C-style one. For example, `1, // x` gives
    // commentAfterOnSameLine.
    if (*(byte*) ((byte*) reader + 120) != 0)
    {
      Json.CommentPlacement placement = Json.CommentPlacement.commentBefore;
      if (*(sbyte**) ((byte*) reader + 80) != null && !ContainsNewLine(*(sbyte**) ((byte*) reader + 80), commentBegin))
      {
        if (c != 42 || !ContainsNewLine(commentBegin, *(sbyte**) ((byte*) reader + 76)))
          placement = Json.CommentPlacement.commentAfterOnSameLine;
      }
      AddComment(reader, commentBegin, *(sbyte**) ((byte*) reader + 76), placement);
    }
    return true;
  }

  /// <summary>
  /// Scans digits, an optional fraction and an optional signed exponent. The cursor is stored
  /// before each read, so on return it sits on the first character that does not fit, and that
  /// character is left unconsumed. At the end of the input the character reads as 0. For "12.5e+3,"
  /// the cursor stops at ','. The initial value '0' makes the first loop run.
  /// </summary>
  internal static unsafe void ReadNumber(Json.Reader* reader)
  {
    sbyte* current = *(sbyte**) ((byte*) reader + 76);
    sbyte c = 48;
    while (c >= 48 && c <= 57)
    {
      *(sbyte**) ((byte*) reader + 76) = current;
      c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
    }
    if (c == 46)
    {
      *(sbyte**) ((byte*) reader + 76) = current;
      c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
      while (c >= 48 && c <= 57)
      {
        *(sbyte**) ((byte*) reader + 76) = current;
        c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
      }
    }
    // Without 'e' or 'E' the number ends here, after the integer or fraction part.
    if (c != 101 && c != 69)
      return;
    *(sbyte**) ((byte*) reader + 76) = current;
    c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
    if (c == 43 || c == 45)
    {
      *(sbyte**) ((byte*) reader + 76) = current;
      c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
    }
    while (c >= 48 && c <= 57)
    {
      *(sbyte**) ((byte*) reader + 76) = current;
      c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
    }
  }

  /// <summary>
  /// Reads up to the closing '"'. A backslash consumes the next character unexamined, so an escaped
  /// quote like \" does not end the string. It returns false if the input runs out first, including
  /// when the cursor already starts at the end.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ReadString(Json.Reader* reader)
  {
    sbyte c = 0;
    while (*(sbyte**) ((byte*) reader + 76) != *(sbyte**) ((byte*) reader + 72))
    {
      c = GetNextChar(reader);
      if (c == 92)
        GetNextChar(reader);
      else if (c == 34)
        break;
    }
    return c == 34;
  }

  /// <summary>
  /// Destroys the string-stream subobject at offset 96 first, then the basic_ios at the same
  /// address.
  /// </summary>
  internal static unsafe void StringStreamVBaseDestroy(ov* stream)
  {
    StringStreamDestroy((ov*) ((byte*) stream + 96));
    BasicIosDestroy((basic_ios*) ((byte*) stream + 96));
  }

  /// <summary>
  /// Only the string member at offset 12 is constructed; the other fields are left as they are.
  /// </summary>
  internal static unsafe Json.Reader.ErrorInfo* ErrorInfoConstruct(Json.Reader.ErrorInfo* errorInfo)
  {
    StringConstruct((basic_string*) ((byte*) errorInfo + 12));
    return errorInfo;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool AddErrorAndRecover(Json.Reader* reader, basic_string* message, Json.Reader.Token* token, Json.Reader.TokenType skipUntilToken)
  {
    // Records the error without an extra location, then returns RecoverFromError's result, which
    // skips ahead toward skipUntilToken.
    AddError(reader, message, token, (sbyte*) null);
    return RecoverFromError(reader, skipUntilToken);
  }

  /// <summary>
  /// The value stack sits at the start of the reader, so the reader pointer is reinterpreted as the
  /// stack and its top entry is read.
  /// </summary>
  internal static unsafe Json.Value* CurrentValue(Json.Reader* reader) => *(Json.Value**) StackTop((fs*) reader);

  /// <summary>
  /// Counts line breaks from the start of the input (offset 68) up to location. CRLF counts once,
  /// and a lone CR or LF counts once each. Both results are 1-based. For "a\r\nbc" with location at
  /// 'c' (index 4), line is 2 and column is 4 - 3 + 1 = 2.
  /// </summary>
  internal static unsafe void GetLocationLineAndColumn(Json.Reader* reader, sbyte* location, int* line, int* column)
  {
    sbyte* current = *(sbyte**) ((byte*) reader + 68);
    sbyte* lastLineStart = current;
    *line = 0;
    while (current < location && current != *(sbyte**) ((byte*) reader + 72))
    {
      sbyte c = *current;
      ++current;
      if (c == 13)
      {
        if (*current == 10)
          ++current;
        lastLineStart = current;
        *line = *line + 1;
      }
      else if (c == 10)
      {
        lastLineStart = current;
        *line = *line + 1;
      }
    }
    *column = (int) (location - lastLineStart) + 1;
    *line = *line + 1;
  }

  internal static unsafe void IteratorDestroy(lw* iterator) => IteratorDestroy((_Iterator_base12*) iterator);

  internal static unsafe Json.Reader.StructuredError* StructuredErrorConstruct(Json.Reader.StructuredError* error)
  {
    StringConstruct((basic_string*) ((byte*) error + 8));
    return error;
  }

  internal static unsafe void StructuredErrorDestroy(Json.Reader.StructuredError* error) => StringDestroy((basic_string*) ((byte*) error + 8));

  /// <summary>
  /// The reader counts as good when the error deque at offset 20 is empty.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool Good(Json.Reader* reader)
  {
    return DequeSize((hd*) ((byte*) reader + 20)) == 0U;
  }

  /// <summary>
  /// Same logic as the Json.Reader overload, for OurReader tokens.
  /// </summary>
  internal static unsafe void SkipCommentTokens(Json.OurReader* reader, Json.OurReader.Token* token)
  {
    if (*(byte*) ((byte*) reader + 116) != 0)
    {
      do
      {
        ReadToken(reader, token);
      }
      while (*(Json.OurReader.TokenType*) token == Json.OurReader.TokenType.tokenComment);
    }
    else
      ReadToken(reader, token);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ReadComment(Json.OurReader* reader)
  {
    bool successful = false;
    sbyte* commentBegin = *(sbyte**) ((byte*) reader + 76) - 1;
    sbyte c = GetNextChar(reader);
    if (c == 42)
      successful = ReadCStyleComment(reader);
    else if (c == 47)
      successful = ReadCppStyleComment(reader);
    if (!successful)
      return false;
    // The same placement rules as Json.Reader.ReadComment, except that this reader's enable flag
    // is at offset 128.
    if (*(byte*) ((byte*) reader + 128) != 0)
    {
      Json.CommentPlacement placement = Json.CommentPlacement.commentBefore;
      if (*(sbyte**) ((byte*) reader + 80) != null && !ContainsNewLine(*(sbyte**) ((byte*) reader + 80), commentBegin))
      {
        if (c != 42 || !ContainsNewLine(commentBegin, *(sbyte**) ((byte*) reader + 76)))
          placement = Json.CommentPlacement.commentAfterOnSameLine;
      }
      AddComment(reader, commentBegin, *(sbyte**) ((byte*) reader + 76), placement);
    }
    return true;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ReadNumber(Json.OurReader* reader, [MarshalAs(UnmanagedType.U1)] bool checkInf)
  {
    sbyte* current = *(sbyte**) ((byte*) reader + 76);
    bool flag;
    // When checkInf is set and the next byte is 'I', only that byte is consumed and false is
    // returned, leaving the caller to match the rest of an infinity literal. Otherwise the usual
    // digit, fraction and exponent scan runs and true is returned.
    if (checkInf && current != *(sbyte**) ((byte*) reader + 72) && *current == 73)
    {
      *(sbyte**) ((byte*) reader + 76) = ++current;
      flag = false;
    }
    else
    {
      sbyte c = 48;
      while (c >= 48 && c <= 57)
      {
        *(sbyte**) ((byte*) reader + 76) = current;
        c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
      }
      if (c == 46)
      {
        *(sbyte**) ((byte*) reader + 76) = current;
        c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
        while (c >= 48 && c <= 57)
        {
          *(sbyte**) ((byte*) reader + 76) = current;
          c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
        }
      }
      if (c == 101 || c == 69)
      {
        *(sbyte**) ((byte*) reader + 76) = current;
        c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
        if (c == 43 || c == 45)
        {
          *(sbyte**) ((byte*) reader + 76) = current;
          c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
        }
        while (c >= 48 && c <= 57)
        {
          *(sbyte**) ((byte*) reader + 76) = current;
          c = current >= *(sbyte**) ((byte*) reader + 72) ? (sbyte) 0 : *current++;
        }
      }
      flag = true;
    }
    return flag;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ReadString(Json.OurReader* reader)
  {
    sbyte c = 0;
    while (*(sbyte**) ((byte*) reader + 76) != *(sbyte**) ((byte*) reader + 72))
    {
      c = GetNextChar(reader);
      if (c == 92)
        GetNextChar(reader);
      else if (c == 34)
        break;
    }
    return c == 34;
  }

  /// <summary>
  /// The same rules as ReadString, but it stops at an unescaped single quote (39).
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ReadStringSingleQuote(Json.OurReader* reader)
  {
    sbyte c = 0;
    while (*(sbyte**) ((byte*) reader + 76) != *(sbyte**) ((byte*) reader + 72))
    {
      c = GetNextChar(reader);
      if (c == 92)
        GetNextChar(reader);
      else if (c == 39)
        break;
    }
    return c == 39;
  }

  internal static unsafe Json.OurReader.ErrorInfo* ErrorInfoConstruct(Json.OurReader.ErrorInfo* errorInfo)
  {
    StringConstruct((basic_string*) ((byte*) errorInfo + 12));
    return errorInfo;
  }

  internal static unsafe void ErrorInfoDestroy(Json.OurReader.ErrorInfo* errorInfo) => StringDestroy((basic_string*) ((byte*) errorInfo + 12));

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool AddErrorAndRecover(
    Json.OurReader* reader,
    basic_string* message,
    Json.OurReader.Token* token,
    Json.OurReader.TokenType skipUntilToken)
  {
    AddError(reader, message, token, (sbyte*) null);
    return RecoverFromError(reader, skipUntilToken);
  }

  internal static unsafe Json.Value* CurrentValue(Json.OurReader* reader) => *(Json.Value**) StackTop((fs*) reader);

  internal static unsafe void GetLocationLineAndColumn(Json.OurReader* reader, sbyte* location, int* line, int* column)
  {
    sbyte* current = *(sbyte**) ((byte*) reader + 68);
    sbyte* lastLineStart = current;
    *line = 0;
    while (current < location && current != *(sbyte**) ((byte*) reader + 72))
    {
      sbyte c = *current;
      ++current;
      if (c == 13)
      {
        if (*current == 10)
          ++current;
        lastLineStart = current;
        *line = *line + 1;
      }
      else if (c == 10)
      {
        lastLineStart = current;
        *line = *line + 1;
      }
    }
    *column = (int) (location - lastLineStart) + 1;
    *line = *line + 1;
  }

  internal static unsafe void IteratorDestroy(ox* iterator) => IteratorDestroy((_Iterator_base12*) iterator);

  /// <summary>
  /// Only the string at offset 8 is constructed; StructuredErrorDestroy releases the same member.
  /// </summary>
  internal static unsafe Json.OurReader.StructuredError* StructuredErrorConstruct(Json.OurReader.StructuredError* error)
  {
    StringConstruct((basic_string*) ((byte*) error + 8));
    return error;
  }

  internal static unsafe void StructuredErrorDestroy(Json.OurReader.StructuredError* error) => StringDestroy((basic_string*) ((byte*) error + 8));

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool Good(Json.OurReader* reader)
  {
    // True when this reader's error deque at offset 20 is empty.
    return DequeSize((pm*) ((byte*) reader + 20)) == 0U;
  }

  internal static unsafe void TreeDestroy(fi* tree) => TreeDestroy((hf*) tree);

  /// <summary>
  /// Same two-step teardown as the ov overload, with the subobject at offset 80.
  /// </summary>
  internal static unsafe void StringStreamVBaseDestroy(oz* stream)
  {
    StringStreamDestroy((oz*) ((byte*) stream + 80));
    BasicIosDestroy((basic_ios*) ((byte*) stream + 80));
  }

  /// <summary>
  /// The Json.Value lies 8 bytes into what the tree iterator dereferences to, so the result points
  /// into the tree node.
  /// </summary>
  internal static unsafe Json.Value* ValueIteratorDeref(Json.ValueIteratorBase* iterator) => (Json.Value*) ((byte*) TreeIteratorDeref((fe*) iterator) + 8);

  /// <summary>
  /// Advancing the value iterator is just advancing the tree iterator it wraps.
  /// </summary>
  internal static unsafe void ValueIteratorIncrement(Json.ValueIteratorBase* iterator) => TreeIteratorIncrement((fe*) iterator);
}
