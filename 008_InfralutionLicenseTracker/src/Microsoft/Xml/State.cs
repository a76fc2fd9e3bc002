namespace Microsoft.Xml {
    
    using System;

    /// <include file='doc\State.uex' path='docs/doc[@for="State"]/*' />
    [
    Serializable()
    ]
    internal enum State {
        /// <include file='doc\State.uex' path='docs/doc[@for="State.Initial"]/*' />
        Initial = 0,
        /// <include file='doc\State.uex' path='docs/doc[@for="State.Root"]/*' />
        Root = 1,
        /// <include file='doc\State.uex' path='docs/doc[@for="State.Row"]/*' />
        Row = 2,
        /// <include file='doc\State.uex' path='docs/doc[@for="State.Field"]/*' />
        Field = 3,           // waiting for text or EndField
        /// <include file='doc\State.uex' path='docs/doc[@for="State.FieldValue"]/*' />
        FieldValue = 4,
        /// <include file='doc\State.uex' path='docs/doc[@for="State.EndField"]/*' />
        EndField = 5,          // waiting for EndField
        /// <include file='doc\State.uex' path='docs/doc[@for="State.EndRow"]/*' />
        EndRow = 6,
        /// <include file='doc\State.uex' path='docs/doc[@for="State.Attr"]/*' />
        Attr = 7,       // start attribute or element
        /// <include file='doc\State.uex' path='docs/doc[@for="State.AttrValue"]/*' />
        AttrValue = 8,
        /// <include file='doc\State.uex' path='docs/doc[@for="State.EndRoot"]/*' />
        EndRoot = 9,
        /// <include file='doc\State.uex' path='docs/doc[@for="State.Eof"]/*' />
        Eof = 10,        // we already reached the end of document
    };
}
