/*
 * Turns a formula string into a tree of Node objects in one left-to-right pass, then evaluates
 * that tree, infers its SharePoint field type, or renders it as a CAML Where clause. Parsing
 * shares a cursor (location and length) over the trimmed text: the main loop reads operator
 * characters itself and hands every other token to CreateNodeNotOperator, which uses
 * ScanFieldName, ScanSymbol and SetParameters to consume bracketed names, quoted constants,
 * keywords, bare constants and function calls. Parentheses create no nodes; they only raise the
 * precedence of the nodes inside them before each node is slotted into the tree. Function
 * arguments are parsed recursively as separate Expression instances built with the same list, node
 * parsers or workflow-variable handler. Which bracketed names are accepted depends on the
 * constructor used.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.Common.Text;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint.ExpressionParser.Operator;

namespace ElriFen.SharePoint.ExpressionParser
{
    public class Expression
    {
        /// <summary>
        /// Shared by every instance; it is only used to find where a quoted constant ends, taking
        /// ConstantNode.ESCAPE into account.
        /// </summary>
        private static readonly QuotationParser QuotationParser = new QuotationParser(ConstantNode.QUOTATION, ConstantNode.ESCAPE);

        /// <summary>
        /// Configured with the quote character, the escape character and the '(' ')' pair; it finds
        /// the end character of a field name and the closing parenthesis of a function's argument
        /// list, and splits those arguments on commas.
        /// </summary>
        private static readonly SentenceParser SentenceParser =
            new SentenceParser(new[] { ConstantNode.QUOTATION }, ConstantNode.ESCAPE, new[] { '(', ')' });

        /// <summary>
        /// Characters that end a bare symbol in ScanSymbol, so "Max(1,2)" stops at '(' and "a-b"
        /// stops at '-'; '.' is not among them, so "3.5" stays one symbol.
        /// </summary>
        private static readonly char[] Operators = new[] { '+', '-', '*', '/', '%', '=', '>', '<', '!', '&', '|', '^', '~', '(', ')', '[', ']' };

        /// <summary>
        /// Used for column lookups, typing and CAML building; it may be null, in which case no
        /// bracketed name can become a FieldNode.
        /// </summary>
        private SPList list;
        /// <summary>
        /// Trimmed once in each constructor; every index held in location refers to this trimmed
        /// string.
        /// </summary>
        private string text;
        /// <summary>
        /// Null after parsing means no node was produced, which every constructor turns into
        /// CalculationException.
        /// </summary>
        private Node root;
        /// <summary>
        /// Cursor shared by both Parse methods and the scan helpers; each helper leaves it just
        /// past what it consumed, and the main loop carries on from there.
        /// </summary>
        private int location;
        private int length;

        /// <summary>
        /// Set only by the three-argument constructor; SetParameters reads it so function arguments
        /// get the same handler.
        /// </summary>
        private IWorkflowVariable workflowVariableHandler;

        /// <summary>
        /// Set only by the node-parser constructor; when non-null it resolves bracketed names first
        /// and decides which constructor nested arguments use.
        /// </summary>
        private NodeParserCollection nodeParsers;

        /// <summary>
        /// Parses the text with node parsers: a bracketed name becomes the node of the first parser that
        /// claims it ([Now], [Today] and [Me] stay built in). Values come from the parsers' items; the list
        /// of the first column parser that has one is the expression's own (and its item, see Item).
        /// </summary>
        public Expression(string text, NodeParserCollection nodeParsers)
        {
            this.nodeParsers = nodeParsers;
            // Trim runs before anything else, so a null text throws NullReferenceException here.
            this.text = text.Trim();
            // Only the first FieldNodeParser that has a list sets this.list; the null check skips
            // every later one. A null collection makes this foreach throw NullReferenceException.
            foreach (INodeParser parser in nodeParsers)
            {
                FieldNodeParser fieldParser = parser as FieldNodeParser;
                if (fieldParser != null && fieldParser.List != null && this.list == null)
                {
                    this.list = fieldParser.List;
                }
            }

            // The parameterless Parse is used, so bracketed names go to the node parsers and
            // workflow-variable names are never recognised.
            Parse();

            // Empty or whitespace-only text, or text holding only parentheses such as "( )",
            // leaves root null.
            if (root == null)
            {
                throw new CalculationException("Expression is empty");
            }
        }

        /// <summary>
        /// Explicitly assigned item; while it is null, Item falls back to the node parsers.
        /// </summary>
        private SPListItem item;

        /// <summary>
        /// The item that the parameterless Calculate works on: the one set, else the item of the first column
        /// parser that has one.
        /// </summary>
        public SPListItem Item
        {
            get
            {
                // The fallback is looked up again on every read while item is null, so setting
                // Item back to null restores it.
                if (item == null && nodeParsers != null)
                {
                    foreach (INodeParser parser in nodeParsers)
                    {
                        FieldNodeParser fieldParser = parser as FieldNodeParser;
                        if (fieldParser != null && fieldParser.Item != null)
                        {
                            return fieldParser.Item;
                        }
                    }
                }
                return item;
            }
            set { item = value; }
        }

        /// <summary>
        /// Web handed to function nodes when they are created: the node parsers' CurrentWeb comes
        /// first, then the list's parent web, and null when neither exists.
        /// </summary>
        private SPWeb CurrentWeb
        {
            get
            {
                if (nodeParsers != null && nodeParsers.CurrentWeb != null)
                {
                    return nodeParsers.CurrentWeb;
                }
                return list != null ? list.ParentWeb : null;
            }
        }

        /// <summary>
        /// Bracketed names here can only become ExternalFieldNode, Now, Today, Me or a column of
        /// this list, because nodeParsers stays null.
        /// </summary>
        public Expression(SPList list, string text)
        {
            this.list = list;
            this.text = text.Trim();

            Parse();

            if (root == null)
            {
                throw new CalculationException("Expression is empty");
            }
        }

        /// <summary>
        /// The handler is stored before parsing because SetParameters reads the field to build
        /// nested argument expressions; names with the workflow-variable prefix are accepted in
        /// addition to columns.
        /// </summary>
        public Expression(SPList list, string text, IWorkflowVariable workflowVariableHandler)
        {
            this.list = list;
            this.text = text.Trim();
            this.workflowVariableHandler = workflowVariableHandler;

            Parse(workflowVariableHandler);

            if (root == null)
            {
                throw new CalculationException("Expression is empty");
            }
        }

        /// <summary>
        /// Single pass over the text: whitespace is skipped, parentheses only change the depth
        /// counter, operator characters are matched here with at most one character of lookahead,
        /// and any other token goes to CreateNodeNotOperator, which moves location itself. Each
        /// resulting node is inserted into the tree as soon as it is made.
        /// </summary>
        private void Parse(IWorkflowVariable workflowVariableHandler)
        {
            // Current nesting depth; it scales the precedence of every node read inside
            // parentheses.
            var parentheses = 0;

            location = 0;
            length = this.text.Length;

            while (location < length)
            {
                char ch = text[location];

                if (char.IsWhiteSpace(ch))
                {
                    location++;
                }
                else if (ch == '(')
                {
                    // 粗略處理括號的優先度數
                    parentheses++;
                    location++;
                }
                else if (ch == ')')
                {
                    // A ')' with no open '(' before it throws at once, e.g. for "1)".
                    parentheses--;
                    if (parentheses < 0)
                    {
                        throw new SymbolNotMatchException("(");
                    }
                    location++;
                }
                else
                {
                    Node newNode = null;

                    // Two-character operators consume the first character and then peek at the
                    // next; when it does not complete the pair, location is left on it so it is
                    // read as the following token, e.g. "a|b" gives BitwiseOr and then reads b.
                    switch (ch)
                    {
                        case '+':
                            newNode = new AdditionNode();
                            location++;
                            break;
                        case '-':
                            newNode = new SubtractionNode();
                            location++;
                            break;
                        case '*':
                            newNode = new ArithmeticNode(ExpressionOperator.Multiplication);
                            location++;
                            break;
                        case '/':
                            newNode = new ArithmeticNode(ExpressionOperator.Division);
                            location++;
                            break;
                        case '%':
                            newNode = new ArithmeticNode(ExpressionOperator.Modulus);
                            location++;
                            break;
                        // '=' is only valid doubled: "a==b" gives EqualToNode, while "a=b" or a
                        // trailing '=' throws UnknownSymbolException.
                        case '=':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new EqualToNode();
                                    location++;
                                }
                                else
                                {
                                    throw new UnknownSymbolException("=");
                                }
                            }
                            else
                            {
                                throw new UnknownSymbolException("=");
                            }
                            break;
                        // '>' yields >=, >> (shift right) or plain >; plain > is also used when
                        // '>' is the last character.
                        case '>':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new ComparationNode(ExpressionOperator.GreaterThanOrEqualTo);
                                    location++;
                                }
                                else if (text[location] == '>')
                                {
                                    newNode = new BitwiseShiftNode(ExpressionOperator.BitwiseShiftRight);
                                    location++;
                                }
                                else
                                {
                                    newNode = new ComparationNode(ExpressionOperator.GreaterThan);
                                }
                            }
                            else
                            {
                                newNode = new ComparationNode(ExpressionOperator.GreaterThan);
                            }
                            break;
                        // '<' has four outcomes: <=, << (shift left), <> (the same NotEqualToNode
                        // that != produces) and plain <.
                        case '<':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new ComparationNode(ExpressionOperator.LessThanOrEqualTo);
                                    location++;
                                }
                                else if (text[location] == '<')
                                {
                                    newNode = new BitwiseShiftNode(ExpressionOperator.BitwiseShiftLeft);
                                    location++;
                                }
                                else if (text[location] == '>')
                                {
                                    newNode = new NotEqualToNode();
                                    location++;
                                }
                                else
                                {
                                    newNode = new ComparationNode(ExpressionOperator.LessThan);
                                }
                            }
                            else
                            {
                                newNode = new ComparationNode(ExpressionOperator.LessThan);
                            }
                            break;
                        // '|' is logical OR when doubled and bitwise OR when single; '&' below
                        // follows the same rule for AND.
                        case '|':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '|')
                                {
                                    newNode = new LogicalNode(ExpressionOperator.LogicalOr);
                                    location++;
                                }
                                else
                                {
                                    newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseOr);
                                }
                            }
                            else
                            {
                                newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseOr);
                            }
                            break;
                        case '^':
                            newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseExclusiveOr);
                            location++;
                            break;
                        case '~':
                            newNode = new BitwiseComplementNode();
                            location++;
                            break;
                        // '!' becomes != when '=' follows; otherwise it is logical negation and
                        // the next character is read as the following token.
                        case '!':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new NotEqualToNode();
                                    location++;
                                }
                                else
                                {
                                    newNode = new LogicalNegationNode();
                                }
                            }
                            else
                            {
                                newNode = new LogicalNegationNode();
                            }
                            break;
                        case '&':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '&')
                                {
                                    newNode = new LogicalNode(ExpressionOperator.LogicalAnd);
                                    location++;
                                }
                                else
                                {
                                    newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseAnd);
                                }
                            }
                            else
                            {
                                newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseAnd);
                            }
                            break;
                        // Bracketed names, quoted text, keywords, function names and bare
                        // constants are all consumed here; the handler is passed on so
                        // workflow-variable names can be turned into nodes.
                        default:
                            newNode = CreateNodeNotOperator(workflowVariableHandler);
                            break;
                    }

                    // Each open parenthesis adds Node.MaxPrecedence, so a node at depth 2 gets its
                    // own precedence plus twice MaxPrecedence, and the walk below places it deeper
                    // than lower-ranked nodes read before it. Parentheses right after a function
                    // name are consumed by SetParameters and never reach this counter.
                    newNode.Precedence += Node.MaxPrecedence * parentheses;

                    if (root == null)
                    {
                        root = newNode;
                    }
                    else
                    {
                        // Walk down the right spine while the node there ranks below the new one;
                        // the new node then takes the subtree found there as its left child and
                        // replaces it. If operands outrank operators and * outranks +, "1+2*3"
                        // builds +(1, *(2,3)); equal ranks stop the walk, so "1-2-3" builds
                        // -(-(1,2),3).
                        Node current = root;
                        Node parent = null;
                        while (current != null && current.Precedence < newNode.Precedence)
                        {
                            parent = current;
                            current = current.RightNode;
                        }

                        // For an operand, current is usually null here, so the operand sits under the
                        // previous operator; a second operand in a row takes over the first as its
                        // left child.
                        newNode.LeftNode = current;
                        // A null parent means the walk stopped at the root, so the whole existing
                        // tree becomes the new node's left child.
                        if (parent != null)
                        {
                            parent.RightNode = newNode;
                        }
                        else
                        {
                            root = newNode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Consumes one non-operator token starting at location and returns its node, leaving
        /// location after the token. Bracketed names are tried in order: ExternalFieldNode when '('
        /// follows the start character, then Now, Today and Me by case-insensitive name, then a
        /// column of list, then a workflow variable. The first match wins, so a column whose name
        /// also fits the workflow-variable prefix becomes a FieldNode.
        /// </summary>
        private Node CreateNodeNotOperator(IWorkflowVariable workflowVariableHandler)
        {
            Node result = null;
            char ch = text[location];

            if (ch == FieldNode.FieldNodeStart)
            {
                if (location < length)
                {
                    int nextIndex = location + 1;
                    // Read before ScanFieldName moves location: it is the character right after
                    // the start character, or '\0' when the start character is the last one.
                    char nextch = nextIndex < length ? text[nextIndex] : '\0';

                    string field = ScanFieldName();

                    if (nextch == '(')
                    {
                        result = new ExternalFieldNode(field);
                    }
                    else if (field.Equals(NowNode.NodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new NowNode();
                    }
                    else if (field.Equals(TodayNode.NodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new TodayNode();
                    }
                    else if (field.Equals(MeNode.NodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new MeNode();
                    }
                    else if (list != null && FieldUtility.GetRelatedField(list, field) != null)
                    {
                        result = new FieldNode(field);
                    }
                    else if (field.Split('.')[0].Equals(WorkflowVariableNode.NodePrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new WorkflowVariableNode(field, workflowVariableHandler);
                    }
                    else
                    {
                        // A bracketed name that matches none of these stops the whole parse with
                        // FieldNotFoundException carrying that name.
                        throw new FieldNotFoundException(field);
                    }
                }
            }
            else if (ch == ConstantNode.QUOTATION)
            {
                // The search starts just past the opening quote; a result not greater than
                // location, such as a not-found index, means the quote is unclosed.
                int closingQuote = QuotationParser.FindQuotation(text, location + 1);
                if (closingQuote > location)
                {
                    // The constant keeps both quote characters, covering the text from the opening
                    // quote to the closing one inclusive, and location moves past the closing
                    // quote.
                    result = new ConstantNode(text.Substring(location, closingQuote - location + 1));
                    location = closingQuote + 1;
                }
                else
                {
                    throw new SymbolNotMatchException(ConstantNode.QUOTATION.ToString());
                }
            }
            else
            {
                // Bare words: IN, AND, OR and NOT are keywords in any letter case, then registered
                // function names are checked; anything else, including numbers such as 3.5,
                // becomes a ConstantNode holding the raw text.
                var symbol = ScanSymbol();

                if (symbol.Equals("IN", StringComparison.OrdinalIgnoreCase))
                {
                    result = new InNode();
                }
                else if (symbol.Equals("AND", StringComparison.OrdinalIgnoreCase))
                {
                    result = new LogicalNode(ExpressionOperator.LogicalAnd);
                }
                else if (symbol.Equals("OR", StringComparison.OrdinalIgnoreCase))
                {
                    result = new LogicalNode(ExpressionOperator.LogicalOr);
                }
                else if (symbol.Equals("NOT", StringComparison.OrdinalIgnoreCase))
                {
                    // The keyword NOT builds a LogicalNode with LogicalNegation, a different node
                    // type from the LogicalNegationNode that '!' builds.
                    result = new LogicalNode(ExpressionOperator.LogicalNegation);
                }
                else if (FunctionNode.IsFunctionName(symbol))
                {
                    // The function node is created first, then SetParameters consumes a
                    // parenthesized list that may follow and appends one nested Expression per
                    // argument.
                    result = FunctionNode.CreateFunctionNode(symbol, CurrentWeb);
                    SetParameters((FunctionNode)result);
                }
                else
                {
                    result = new ConstantNode(symbol);
                }
            }

            return result;
        }

        /// <summary>
        /// Same scan and tree insertion as the workflow variant; the only difference is that tokens
        /// go to the parameterless CreateNodeNotOperator, which asks the node parsers instead of a
        /// workflow handler.
        /// </summary>
        private void Parse()
        {
            var parentheses = 0;

            location = 0;
            length = text.Length;

            while (location < length)
            {
                char ch = text[location];

                if (char.IsWhiteSpace(ch))
                {
                    location++;
                }
                else if (ch == '(')
                {
                    // 粗略處理括號的優先度數
                    parentheses++;
                    location++;
                }
                else if (ch == ')')
                {
                    parentheses--;
                    if (parentheses < 0)
                    {
                        throw new SymbolNotMatchException("(");
                    }
                    location++;
                }
                else
                {
                    Node newNode = null;

                    switch (ch)
                    {
                        case '+':
                            newNode = new AdditionNode();
                            location++;
                            break;
                        case '-':
                            newNode = new SubtractionNode();
                            location++;
                            break;
                        case '*':
                            newNode = new ArithmeticNode(ExpressionOperator.Multiplication);
                            location++;
                            break;
                        case '/':
                            newNode = new ArithmeticNode(ExpressionOperator.Division);
                            location++;
                            break;
                        case '%':
                            newNode = new ArithmeticNode(ExpressionOperator.Modulus);
                            location++;
                            break;
                        case '=':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new EqualToNode();
                                    location++;
                                }
                                else
                                {
                                    throw new UnknownSymbolException("=");
                                }
                            }
                            else
                            {
                                throw new UnknownSymbolException("=");
                            }
                            break;
                        case '>':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new ComparationNode(ExpressionOperator.GreaterThanOrEqualTo);
                                    location++;
                                }
                                else if (text[location] == '>')
                                {
                                    newNode = new BitwiseShiftNode(ExpressionOperator.BitwiseShiftRight);
                                    location++;
                                }
                                else
                                {
                                    newNode = new ComparationNode(ExpressionOperator.GreaterThan);
                                }
                            }
                            else
                            {
                                newNode = new ComparationNode(ExpressionOperator.GreaterThan);
                            }
                            break;
                        case '<':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new ComparationNode(ExpressionOperator.LessThanOrEqualTo);
                                    location++;
                                }
                                else if (text[location] == '<')
                                {
                                    newNode = new BitwiseShiftNode(ExpressionOperator.BitwiseShiftLeft);
                                    location++;
                                }
                                else if (text[location] == '>')
                                {
                                    newNode = new NotEqualToNode();
                                    location++;
                                }
                                else
                                {
                                    newNode = new ComparationNode(ExpressionOperator.LessThan);
                                }
                            }
                            else
                            {
                                newNode = new ComparationNode(ExpressionOperator.LessThan);
                            }
                            break;
                        case '|':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '|')
                                {
                                    newNode = new LogicalNode(ExpressionOperator.LogicalOr);
                                    location++;
                                }
                                else
                                {
                                    newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseOr);
                                }
                            }
                            else
                            {
                                newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseOr);
                            }
                            break;
                        case '^':
                            newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseExclusiveOr);
                            location++;
                            break;
                        case '~':
                            newNode = new BitwiseComplementNode();
                            location++;
                            break;
                        case '!':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '=')
                                {
                                    newNode = new NotEqualToNode();
                                    location++;
                                }
                                else
                                {
                                    newNode = new LogicalNegationNode();
                                }
                            }
                            else
                            {
                                newNode = new LogicalNegationNode();
                            }
                            break;
                        case '&':
                            location++;
                            if (location < length)
                            {
                                if (text[location] == '&')
                                {
                                    newNode = new LogicalNode(ExpressionOperator.LogicalAnd);
                                    location++;
                                }
                                else
                                {
                                    newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseAnd);
                                }
                            }
                            else
                            {
                                newNode = new BitwiseLogicNode(ExpressionOperator.BitwiseAnd);
                            }
                            break;
                        default:
                            newNode = CreateNodeNotOperator();
                            break;
                    }

                    // The depth must be added before the insertion walk, because the walk compares
                    // these adjusted values.
                    newNode.Precedence += Node.MaxPrecedence*parentheses;

                    if (root == null)
                    {
                        root = newNode;
                    }
                    else
                    {
                        Node current = root;
                        Node parent = null;
                        while (current != null && current.Precedence < newNode.Precedence)
                        {
                            parent = current;
                            current = current.RightNode;
                        }

                        newNode.LeftNode = current;
                        if (parent != null)
                        {
                            parent.RightNode = newNode;
                        }
                        else
                        {
                            root = newNode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Node-parser variant of the token reader: bracketed names go first to
        /// nodeParsers.CreateNode, and only when that gives null, or there are no node parsers, on
        /// to ExternalFieldNode, the built-in names and the list's columns; workflow-variable names
        /// are not recognised here.
        /// </summary>
        private Node CreateNodeNotOperator()
        {
            Node result = null;
            char ch = text[location];

            if (ch == FieldNode.FieldNodeStart)
            {
                if (location < length)
                {
                    int nextIndex = location + 1;
                    char nextch = nextIndex < length ? text[nextIndex] : '\0';

                    string field = ScanFieldName();
                    // A parser's node wins over every check below, including the '(' test and the
                    // Now, Today and Me names.
                    Node parsed = nodeParsers != null ? nodeParsers.CreateNode(field) : null;

                    if (parsed != null)
                    {
                        result = parsed;
                    }
                    else if (nextch == '(')
                    {
                        result = new ExternalFieldNode(field);
                    }
                    else if (field.Equals(NowNode.NodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new NowNode();
                    }
                    else if (field.Equals(TodayNode.NodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new TodayNode();
                    }
                    else if (field.Equals(MeNode.NodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new MeNode();
                    }
                    else if (list != null && FieldUtility.GetRelatedField(list, field) != null)
                    {
                        // With no list, every name the parsers and built-ins did not claim ends in
                        // FieldNotFoundException.
                        result = new FieldNode(field);
                    }
                    else
                    {
                        throw new FieldNotFoundException(field);
                    }
                }
            }
            else if (ch == ConstantNode.QUOTATION)
            {
                int closingQuote = QuotationParser.FindQuotation(text, location + 1);
                if (closingQuote > location)
                {
                    result = new ConstantNode(text.Substring(location, closingQuote - location + 1));
                    location = closingQuote + 1;
                }
                else
                {
                    throw new SymbolNotMatchException(ConstantNode.QUOTATION.ToString());
                }
            }
            else
            {
                var symbol = ScanSymbol();

                if (symbol.Equals("IN", StringComparison.OrdinalIgnoreCase))
                {
                    result = new InNode();
                }
                else if (symbol.Equals("AND", StringComparison.OrdinalIgnoreCase))
                {
                    result = new LogicalNode(ExpressionOperator.LogicalAnd);
                }
                else if (symbol.Equals("OR", StringComparison.OrdinalIgnoreCase))
                {
                    result = new LogicalNode(ExpressionOperator.LogicalOr);
                }
                else if (symbol.Equals("NOT", StringComparison.OrdinalIgnoreCase))
                {
                    result = new LogicalNode(ExpressionOperator.LogicalNegation);
                }
                else if (FunctionNode.IsFunctionName(symbol))
                {
                    result = FunctionNode.CreateFunctionNode(symbol, CurrentWeb);
                    SetParameters((FunctionNode)result);
                }
                else
                {
                    result = new ConstantNode(symbol);
                }
            }

            return result;
        }

        /// <summary>
        /// Requires location on the field-start character; returns the text between it and the
        /// matching end character with surrounding spaces trimmed, and moves location past the end
        /// character. For example, a start character, " Title " and an end character yield "Title".
        /// </summary>
        private string ScanFieldName()
        {
            char ch = text[location];
            if (ch != FieldNode.FieldNodeStart)
            {
                // Both callers check for the start character first, so this only fires when a
                // caller leaves the cursor elsewhere.
                throw new InvalidOperationException();
            }

            int closingBrace = SentenceParser.Find(text, FieldNode.FieldNodeEnd, location + 1, true, false);
            // A result of 0 or less from Find counts as no closing character and throws
            // SymbolNotMatchException.
            if (closingBrace > 0)
            {
                string result = text.Substring(location + 1, closingBrace - location - 1);
                location = closingBrace + 1;
                return result.Trim();
            }
            throw new SymbolNotMatchException(FieldNode.FieldNodeStart.ToString());
        }

        /// <summary>
        /// Linear check against the 17 characters in Operators.
        /// </summary>
        private static bool IsOperator(char c)
        {
            foreach (char ch in Operators)
            {
                if (ch == c)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Throws UnknownSymbolException when location is already on an operator character, e.g. ']'.
        /// </summary>
        private string ScanSymbol()
        {
            // Reads up to whitespace, an operator character or the end of the text; for "Max(1,2)"
            // it returns "Max" and leaves location on '('.
            int start = location;

            while (location < length)
            {
                char ch = text[location];

                if (char.IsWhiteSpace(ch) || IsOperator(ch))
                {
                    break;
                }

                location++;
            }

            if (location == start && location < length)
            {
                throw new UnknownSymbolException(text[location].ToString());
            }

            return text.Substring(start, location - start);
        }

        /// <summary>
        /// Runs right after a function name: skips whitespace, and if '(' comes next, finds its
        /// closing ')', splits the inside on commas and parses each piece as its own Expression,
        /// appended to Parameters in order. With no '(' the function keeps no parameters and
        /// location stays on the next token.
        /// </summary>
        private void SetParameters(FunctionNode functionNode)
        {
            while (location < length)
            {
                char ch = text[location];
                if (!char.IsWhiteSpace(ch))
                {
                    break;
                }

                location++;
            }

            if (location < length)
            {
                char ch = text[location];
                if (ch == '(')
                {
                    // The search begins just after '('; a result of 0 or less means no closing ')'
                    // was found and throws SymbolNotMatchException.
                    var end = SentenceParser.Find(text, ')', location + 1, true, true);
                    if (end > 0)
                    {
                        string parametersText = text.Substring(location + 1, end - location - 1);
                        location = end + 1;
                        // For "Sum(1, 2*3)" the pieces are "1" and "2*3", with or without a
                        // leading space; any such space is removed by the nested constructor's
                        // Trim.
                        var parameters = SentenceParser.ParseParameters(parametersText, ',', true, true);
                        foreach (var s in parameters)
                        {
                            // An empty piece, as in "Sum(1,,2)", throws ParameterEmptyException
                            // with the function's name; a piece of only spaces, if kept, fails in
                            // the nested constructor with CalculationException.
                            if (s == string.Empty)
                            {
                                throw new ParameterEmptyException(functionNode.Name);
                            }
                            // The nested expression gets the same context as this one: node
                            // parsers first, then the workflow handler, else just the list, so a
                            // name that resolves outside a call also resolves inside it.
                            Expression expression = null;
                            if(nodeParsers != null)
                            {
                                expression = new Expression(s, nodeParsers);
                            }
                            else if(workflowVariableHandler != null)
                            {
                                expression = new Expression(list, s, workflowVariableHandler);
                            }
                            else
                            {
                                expression = new Expression(list, s);
                            }
                            functionNode.Parameters.Add(expression);
                        }
                    }
                    else
                    {
                        throw new SymbolNotMatchException("(");
                    }
                }
            }
        }

        public Node RootNode
        {
            get { return root; }
        }

        /// <summary>
        /// Types against list, which is null for a node-parser expression when no column parser has
        /// a list.
        /// </summary>
        public SPFieldType CalculateType()
        {
            return root.CalculateType(list);
        }

        /// <summary>
        /// Uses the given item and ignores the Item property.
        /// </summary>
        public object Calculate(SPListItem item)
        {
            return root.Calculate(item);
        }

        /// <summary>
        /// Value on the expression's own item (the node parsers' item, or the one its function was given).
        /// </summary>
        public object Calculate()
        {
            return root.Calculate(Item);
        }

        /// <summary>
        /// The root builds the clause from externalList, this expression's list and currentItem;
        /// here it is only wrapped in a Where element.
        /// </summary>
        public string MakeCamlQueryString(SPList externalList, SPListItem currentItem)
        {
            string whereClause = root.MakeCamlQueryString(externalList, list, currentItem);
            return string.Format("<Where>{0}</Where>", whereClause);
        }

        public void TestMakeCamlQuery(SPList currentList, SPList externalList, bool containCurrentFields)
        {
            // The node-level test runs first, so its exceptions are raised before the root's kind
            // is checked.
            RootNode.TestMakeCamlQuery(currentList, externalList, containCurrentFields);

            // RootNode 的節點如果不是以下則無法轉換成 Caml (參考"控制 SharePoint 網站結構"P.469)
            if (!(RootNode is ComparationNode || RootNode is EqualToNode || RootNode is InNode || RootNode is LogicalNegationNode || RootNode is LogicalNode || RootNode is NotEqualToNode))
            {
                // For example, a root ArithmeticNode from "2 * 3" reaches here once the node test
                // has passed; the exception carries an empty message.
                throw new RootNodeNotReturnBooleanException(string.Empty);
            }
        }
    }
}
