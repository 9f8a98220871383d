-- The database OracleAccessTests run on (tests/run loads it into primer_test): a table, and a
-- function standing for an Oracle stored procedure, PACKAGE.PROC being schema.function here.
CREATE SCHEMA primer_test;

CREATE TABLE primer_test.item (code varchar(10) PRIMARY KEY, kind varchar(10), price numeric(8,2));
INSERT INTO primer_test.item VALUES ('A1', 'tool', 10.50), ('A2', 'tool', 3.25), ('B1', 'part', 7.00);

CREATE FUNCTION primer_test.items_of_kind(pkind varchar, pmaxprice numeric)
RETURNS TABLE (code varchar, price numeric) AS $$
    SELECT i.code, i.price FROM primer_test.item i
    WHERE i.kind = pkind AND i.price <= pmaxprice ORDER BY i.code
$$ LANGUAGE sql STABLE;

CREATE FUNCTION primer_test.code_bytes(pcode varchar, OUT pbytes bytea) AS $$
    SELECT convert_to(pcode, 'UTF8')
$$ LANGUAGE sql STABLE;
